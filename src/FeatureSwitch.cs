/*
 * Defines named boolean switches that register themselves in one shared static list and can be
 * used directly as bool.
 */
using System.Collections.Generic;

namespace SYBETRO.PW;

public class FeatureSwitch
{
    public static IList<FeatureSwitch> AllRegistered { get; }
        = new List<FeatureSwitch>();

    public bool IsSet { get; private set; }
    public string Description { get; set; }

    public FeatureSwitch(bool isSet, string description)
    {
        IsSet = isSet;
        Description = description;
        // Every construction appends here, so equal switches are each kept and stay referenced by
        // the list.
        AllRegistered.Add(this);
    }

    /// <summary>
    /// A null switch throws NullReferenceException here rather than reading as false.
    /// </summary>
    public static implicit operator bool(FeatureSwitch featureSwitch)
        => featureSwitch.IsSet;
}
