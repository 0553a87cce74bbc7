/*
 * Contract for a reel schedule record. ReelRecordDecorator forwards every member to a wrapped
 * instance, and ReelPlaylistSchedule's equality compares all members except Id and BundleId.
 */
using System;

namespace TelleRo.WebApi.Data.Models.Bundles
{
  public interface IReel
  {
    Guid BundleId
    {
      get; set;
    }

    long End
    {
      get;
      set;
    }

    int EndTimeS
    {
      get;
      set;
    }

    Guid Id
    {
      get;
      set;
    }

    int Min5Mask
    {
      get;
      set;
    }

    Guid PlayerId
    {
      get;
      set;
    }

    int PlayOrder
    {
      get;
      set;
    }

    long Start
    {
      get;
      set;
    }

    int StartTimeS
    {
      get;
      set;
    }

    int WeekDays
    {
      get;
      set;
    }
  }
}
