using System;

namespace TelleRo.WebApi.Data.Models.Bundles
{
  /// <summary>
  /// Value equality covers the schedule fields only. Id and BundleId are ignored, so rows with
  /// different ids or bundles can still compare equal.
  /// </summary>
  public class ReelPlaylistSchedule : IReel, IEquatable<IReel>
  {
    public Guid BundleId
    {
      get;
      set;
    }

    public long End
    {
      get;
      set;
    }

    public int EndTimeS
    {
      get;
      set;
    }

    public Guid Id
    {
      get;
      set;
    }

    public int Min5Mask
    {
      get;
      set;
    }

    public Guid PlayerId
    {
      get;
      set;
    }

    public int PlayOrder
    {
      get;
      set;
    }

    public long Start
    {
      get;
      set;
    }

    public int StartTimeS
    {
      get;
      set;
    }

    public int WeekDays
    {
      get;
      set;
    }

    /// <summary>
    /// Static object.Equals returns true for two nulls and false for one null before it calls the
    /// override.
    /// </summary>
    public static bool operator !=(ReelPlaylistSchedule left, ReelPlaylistSchedule right)
    {
      return !Equals(left, right);
    }

    public static bool operator ==(ReelPlaylistSchedule left, ReelPlaylistSchedule right)
    {
      return Equals(left, right);
    }

    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type.
    /// </summary>
    /// <returns>
    /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
    /// </returns>
    /// <param name="other">An object to compare with this object.</param>
    public bool Equals(IReel other)
    {
      if (other == null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // Any field added to this comparison must also be mixed into GetHashCode, or equal objects
      // could hash differently.
      return PlayerId.Equals(other.PlayerId) && Start == other.Start && End == other.End && StartTimeS == other.StartTimeS && EndTimeS == other.EndTimeS && Min5Mask == other.Min5Mask && PlayOrder == other.PlayOrder && WeekDays == other.WeekDays;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <returns>
    /// true if the specified object  is equal to the current object; otherwise, false.
    /// </returns>
    /// <param name="obj">The object to compare with the current object. </param>
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      // This overload needs the exact same runtime type, while Equals(IReel) accepts any IReel and
      // compares field values.
      if (obj.GetType() != GetType())
      {
        return false;
      }

      // The type check above guarantees this cast succeeds.
      return Equals((ReelPlaylistSchedule)obj);
    }

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    /// <returns>
    /// A hash code for the current <see cref="T:System.Object" />.
    /// </returns>
    public override int GetHashCode()
    {
      // unchecked lets the multiplications by 397 wrap on overflow instead of throwing when
      // overflow checking is enabled.
      unchecked
      {
        var hashCode = PlayerId.GetHashCode();
        hashCode = (hashCode * 397) ^ Start.GetHashCode();
        hashCode = (hashCode * 397) ^ End.GetHashCode();
        hashCode = (hashCode * 397) ^ StartTimeS.GetHashCode();
        hashCode = (hashCode * 397) ^ EndTimeS.GetHashCode();
        hashCode = (hashCode * 397) ^ Min5Mask.GetHashCode();
        hashCode = (hashCode * 397) ^ PlayOrder.GetHashCode();
        hashCode = (hashCode * 397) ^ WeekDays.GetHashCode();
        return hashCode;
      }
    }
  }
}
