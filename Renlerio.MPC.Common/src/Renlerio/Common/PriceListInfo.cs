/*
 * Holds one price list's identity, enablement, exclusivity, currency, price factors and number
 * format, all fixed at construction. The parameterless constructor backs the shared Unspecified
 * instance, which uses the all-products id 0, USD and default factors. It leaves the publish set,
 * name and format unset.
 */
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.StateManagement;
using MasterCacheUtil = Renlerio.MPC.Common.StateManagement.MasterCacheUtil;

// ReSharper disable once CheckNamespace
namespace Renlerio.Common
{
	public sealed class PriceListInfo
	{

		public static PriceListInfo Unspecified { get; } = new PriceListInfo();

		public const int AllProductsPriceListId = 0;
public const int UnresolvedPriceListId = -1;
/// <summary>
/// Only the Exclusive flag is read, through IsExclusive.
/// </summary>
private readonly PriceListBehavior _behavior;
internal PriceListInfo()
{
    Id = AllProductsPriceListId;
BaseCurrency = "USD";
    PriceFactors = MasterPriceListPriceFactors.Default;
}

internal PriceListInfo(IPublishSetIdentifier publishSetId, int id, string name, bool isEnabled, PriceListBehavior behavior, string formatDescriptor, string baseCurrency, string discountPct, string markupPct)
{
// This is assigned before Format because getPriceListFormat looks up master properties by this
// publish set.
PublishSetIdentifier = publishSetId;
    Id = id;
Name = name;
IsEnabled = isEnabled;
    _behavior = behavior;
    Format = getPriceListFormat(formatDescriptor);
    BaseCurrency = baseCurrency;
    PriceFactors = new MasterPriceListPriceFactors(discountPct, markupPct);
}

/// <summary>
/// Tries the descriptor as a number format first. If that gives nothing, it uses the master "Price"
/// property's format, but only inside an HTTP request. Failing both, it falls back to a new
/// NumberMoneyPropertyFormat, so the result is never null.
/// </summary>
private PropertyFormatBase getPriceListFormat(string formatDescriptor)
{
    PropertyFormatBase format = null;
    if (!string.IsNullOrEmpty(formatDescriptor))
    {
        format = MasterProperty.GetFormatFromDescriptor(PropertyDataType.Number, formatDescriptor, null, false);
    }
    if (format == null && System.Web.HttpContext.Current != null)
    {
        MasterPropertySet masterProperties = Renlerio.MPC.Common.StateManagement.MasterCacheUtil.GetProperties(PublishSetIdentifier);
        if (masterProperties != null)
        {
            format = masterProperties.GetProperty("Price").InternalFormat;
        }
    }
    return format ?? new NumberMoneyPropertyFormat();
}

public override string ToString()
{
// Gives "Id:Name". For Unspecified, which has no name, this is "0:".
return string.Format("{0}:{1}", Id, Name);
}

public IPublishSetIdentifier PublishSetIdentifier { get; }

public int Id { get; }

public string Name { get; }

public bool IsEnabled { get; }

public bool IsUnresolved => Id == UnresolvedPriceListId;

public bool IsExclusive => _behavior.HasFlag(PriceListBehavior.Exclusive);

public PropertyFormatBase Format { get; }

public string BaseCurrency { get; }

public MasterPriceListPriceFactors PriceFactors { get; }

}
}
