/*
 * Stores one change made while a rule ran: the option affected, the kind of change and what it
 * targeted. The second constructor, used for property changes, also stores the property and its
 * new value. With the first constructor, both stay null.
 */
using Renlerio.MPC.Common.CalcEngine;

namespace Renlerio.MPC.Common;

public class TrackedRuleChange
{
    public TrackedRuleChange(IUserOption affectedOption, TrackedChangeType changeType, TrackedChangeTarget changeTarget)
    {
        AffectedOption = affectedOption;
        ChangeType = changeType;
        ChangeTarget = changeTarget;
    }

    public TrackedRuleChange(IUserOption affectedOption, TrackedChangeType changeType, TrackedChangeTarget changeTarget, UserProperty affectedProperty, string value)
        : this(affectedOption, changeType, changeTarget)
    {
        AffectedProperty = affectedProperty;
        Value = value;
    }

    public IUserOption AffectedOption { get; }

    public TrackedChangeType ChangeType { get; }

    public TrackedChangeTarget ChangeTarget { get; }

    public UserProperty AffectedProperty { get; }

    public string Value { get; }
}
