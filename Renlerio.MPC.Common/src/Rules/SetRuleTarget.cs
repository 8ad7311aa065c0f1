/*
 * Holds the fixed target of a set rule: a category, a category property, an option and the value
 * to assign.
 */
namespace Renlerio.MPC.Common.Rules
{
  public class SetRuleTarget
  {
    public SetRuleTarget(string targetCatId, string targetCatPropId, string optionId, string value)
    {
      TargetCatId = targetCatId;
      TargetCatPropId = targetCatPropId;
      // The constructor parameter optionId is stored as TargetOptionId.
      TargetOptionId = optionId;
      Value = value;
    }

    public string TargetCatId { get; }
    public string TargetCatPropId { get; }
    public string TargetOptionId { get; }
    public string Value { get; }
  }
}
