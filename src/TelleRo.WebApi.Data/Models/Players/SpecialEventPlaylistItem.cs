/*
 * Plain playlist item record with id, name, shuffle flag and a duration held as text rather than a
 * number.
 */
using System;

namespace TelleRo.WebApi.Data.Models.Players
{
  public class SpecialEventPlaylistItem
  {
    public string Duration
    {
      get;
      set;
    }

    public Guid Id
    {
      get;
      set;
    }

    public string Name
    {
      get;
      set;
    }

    public bool Shuffle
    {
      get;
      set;
    }
  }
}
