/*
 * Wraps an IReel and forwards every property get and set to it, so subclasses such as
 * ReelRecordData can add their own fields while the schedule values stay in the wrapped object.
 * Changes made through the decorator are visible to anyone else holding that same instance. The
 * three constructors choose the backing object: a fresh ReelPlaylistSchedule, a caller-supplied
 * IReel, or a new ReelPlaylistSchedule filled from a reel entity.
 */
using System;
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Models.Bundles
{
  public class ReelRecordDecorator : IReel
  {
    private IReel _reel;

    public ReelRecordDecorator()
    {
      _reel = new ReelPlaylistSchedule();
    }

    /// <summary>
    /// Keeps the given reference without copying it or checking for null; a null reel makes every
    /// later property access throw NullReferenceException.
    /// </summary>
    public ReelRecordDecorator(IReel reel)
    {
      _reel = reel;
    }

    public ReelRecordDecorator(reel reel)
    {
      // Copies each entity value into a new schedule, so later edits through this decorator do not
      // change the entity, and later entity edits do not change this decorator.
      _reel = new ReelPlaylistSchedule
      {
        Id = reel.ReelRecordID,
        BundleId = reel.BundleID,
        PlayerId = reel.PlayerID,
        Start = reel.Start,
        End = reel.End,
        StartTimeS = reel.StartTimeS,
        EndTimeS = reel.EndTimeS,
        WeekDays = reel.WeekDays,
        PlayOrder = reel.PlayOrder,
        Min5Mask = reel.Min5Mask
      };
    }

    public Guid BundleId
    {
      get
      {
        return _reel.BundleId;
      }

      set
      {
        _reel.BundleId = value;
      }
    }

    public long End
    {
      get
      {
        return _reel.End;
      }

      set
      {
        _reel.End = value;
      }
    }

    public int EndTimeS
    {
      get
      {
        return _reel.EndTimeS;
      }

      set
      {
        _reel.EndTimeS = value;
      }
    }

    public Guid Id
    {
      get
      {
        return _reel.Id;
      }

      set
      {
        _reel.Id = value;
      }
    }

    public int Min5Mask
    {
      get
      {
        return _reel.Min5Mask;
      }

      set
      {
        _reel.Min5Mask = value;
      }
    }

    public Guid PlayerId
    {
      get
      {
        return _reel.PlayerId;
      }

      set
      {
        _reel.PlayerId = value;
      }
    }

    public int PlayOrder
    {
      get
      {
        return _reel.PlayOrder;
      }

      set
      {
        _reel.PlayOrder = value;
      }
    }

    public long Start
    {
      get
      {
        return _reel.Start;
      }

      set
      {
        _reel.Start = value;
      }
    }

    public int StartTimeS
    {
      get
      {
        return _reel.StartTimeS;
      }

      set
      {
        _reel.StartTimeS = value;
      }
    }

    public int WeekDays
    {
      get
      {
        return _reel.WeekDays;
      }

      set
      {
        _reel.WeekDays = value;
      }
    }
  }
}
