/*
 * Builds the configuration-selection page section, whose options are the line items parsed from a
 * configuration XML document. For each /mpcconfiguration/lineitem node the constructor creates a
 * LineItemOption holding descriptions, price and config state. It then resolves the item's model
 * and price list through the caches to set image URLs, the publish set and an editable or
 * read-only access level with a reason. Snapshot timestamps from the user state are attached to
 * each line item by id, and to the section under key -1. Items are gathered in a local list and
 * added to the section only at the end, sorted by numeric id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Renlerio.Common;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.Configuration;
using Settings = Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Globalization;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.Common.UI
{
    public sealed class LineItemPageSection : UIDefnOptionPageSectionBase
    {
        /// <summary>
        /// True only when the user state's selection screen mode is NavToHome.
        /// </summary>
        public bool IsNavigatingHome { get; }
        /// <summary>
        /// Stays null unless the user's snapshots hold a timestamp under key -1.
        /// </summary>
        public CulturedDateTime? NewConfigSnapshotDate { get; }

        public override string SectionTransformXsl
        {
            get { return Settings.ExpSettings.Site.UserInterface.SelectConfigurationXslt; }
        }

        /// <summary>
        /// Gets the full configuration xml (all line items).
        /// </summary>
        public string FullConfigurationXml { get; }

        /// <summary>
        /// Returns a clone, so a caller moving the navigator does not move the stored cursor; null
        /// when the constructor got blank XML.
        /// </summary>
        public XPathNavigator FullConfigurationXmlNav
        {
            get { return _configNav?.Clone(); }
        }

        private readonly XPathNavigator _configNav;

        public LineItemPageSection(UIDefn uiDefn, string xmlConfiguration)
            : base(uiDefn, "CONFIGS", SeriesIdentifier.Unspecified)
        {
            UserAccess = uiDefn.UserAccess;
            FullConfigurationXml = xmlConfiguration;

            List<LineItemOption> loadedLineItems = new List<LineItemOption>();

            ResolveTemplates(new DataCommand("CP_GetLineItemTemplates", System.Data.CommandType.StoredProcedure), "default", "default");

            UserState us = uiDefn.UserState;

            // Key -1 is used here; per-line-item timestamps are looked up below with each item's
            // own id.
            if (us.Snapshots.TryGetTimeStamp(-1, out CulturedDateTime newSnapshotTime))
                NewConfigSnapshotDate = newSnapshotTime;

            IsNavigatingHome = us.CompatEngineGraph.ConfigurationSelectionScreen == ConfigurationSelectionScreenMode.NavToHome;

            // Blank or whitespace XML leaves the navigator null and the section with no options.
            if (string.IsNullOrWhiteSpace(xmlConfiguration))
            {
                _configNav = null;
            }
            else
            {
                _configNav = XmlCommon.GetNavigator(xmlConfiguration);

                // The fallback id is pre-incremented for every node, whether or not it has an id
                // attribute, so the nth node's fallback is n-1; for example, a third node without
                // id gets 2.
                int fakeId = -1;
                // A separate navigator is used for iteration, independent of the one kept in
                // _configNav.
                XPathNavigator nav = XmlCommon.GetNavigator(xmlConfiguration);

                XPathNodeIterator xni = nav.Select("/mpcconfiguration/lineitem");
                while (xni.MoveNext())
                {
                    XPathNavigator lineNav = xni.Current;
                    int id = XmlCommon.GetAttributeValue(lineNav, "id", ++fakeId);
                    string seriesId = XmlCommon.GetAttributeValue(lineNav, "seriesid", null);
                    string modelId = XmlCommon.GetAttributeValue(lineNav, "modelid", null);
                    // Series and Model fall back to the raw seriesid and modelid attributes when
                    // the description nodes are absent; Price falls back to the most negative
                    // decimal value.
                    LineItemOption lineItem = new LineItemOption(this, id.ToString())
                    {
                        Series = XmlCommon.GetNodeValue(lineNav, "seriesdesc", seriesId),
                        Model = XmlCommon.GetNodeValue(lineNav, "modeldesc", modelId),
                        Price = XmlCommon.GetNodeValue(lineNav, "unitprice", new decimal(-1, -1, -1, true, 0), CultureUtil.DefaultCulture),
                        HostConfigState = us.ConfigContext.HostConfigState,
                        ConfigState = ConfigStateMgr.Instance.GetConfigState(us.ConfigContext, id)
                    };
                    // A missing modelid skips the cache lookup and uses
                    // ModelIdentifier.Unspecified; the price-list identifier is built only from a
                    // resolved model.
                    ModelIdentifier modIdent = modelId != null ? IdentifiersUtil.GetModelFromCache(seriesId, modelId) : ModelIdentifier.Unspecified;
                    PriceListModelIdentifier plmIdent = modIdent.Unresolved ? PriceListModelIdentifier.Unspecified : new PriceListModelIdentifier(modIdent);
                    // Checks run in a fixed order (model, price list, publish required, date
                    // availability); the first failing check sets PublishSetId or the read-only
                    // reason, and only an item passing all four gets the UI definition's own
                    // access.
                    if (modIdent.Unresolved)
                    {
                        lineItem.PublishSetId = -1;
                        lineItem.UserAccess = UserAccess.ReadOnly("Unresolved model");
                    }
                    else if (plmIdent.PriceList.IsUnresolved)
                    {
                        lineItem.PublishSetId = -1;
                        lineItem.UserAccess = UserAccess.ReadOnly("Unresolved price list");
                    }
                    else
                    {
                        lineItem.SeriesImageUrl = UIDefn.Metadata.ResolveSeriesMetadata(modIdent, us).ImageUrl;
                        lineItem.ModelImageUrl = UIDefn.Metadata.ResolveModelMetadata(modIdent, us).ImageUrl;
                        lineItem.ImageUrl = lineItem.ModelImageUrl;
                        lineItem.PublishSetId = modIdent.PublishSetId;

                        if (MasterCacheUtil.GetPublishSetInfo(modIdent).PublishRequired)
                        {
                            lineItem.UserAccess = UserAccess.ReadOnly("Publish Required");
                        }
                        else
                        {
                            // The optional userconfigurationdate attribute is evaluated against
                            // the user state; a DateTime.MinValue result is treated as no date.
                            string sConfigDate = XmlCommon.GetAttributeValue(lineNav, "userconfigurationdate", null);
                            DateTime? configDate = sConfigDate != null ? (DateTime?) EffectiveConfigurationDate.EvalDate(sConfigDate, null, us) : null;
                            if (configDate == DateTime.MinValue) configDate = null;
                            // configDate is passed by ref, so the date shown in the warning is
                            // whatever the check leaves there, or the user's effective
                            // configuration date when it is null.
                            if (!MasterCacheUtil.IsModelConfigurableByDate(plmIdent, ref configDate))
                            {
                                string msg = string.Format(
                                    StringCache.GetString("GEN_WRN_MODELUNAVAILBYDATE"),
                                    (configDate ?? us.EffectiveConfigurationDate.EffectiveConfigDate).WithCulture(us.UILanguageCulture)
                                );
                                lineItem.UserAccess = UserAccess.ReadOnly(msg);
                            }
                            else
                            {
                                lineItem.UserAccess = uiDefn.UserAccess;
                            }
                        }
                    }

                    if (us.Snapshots.TryGetTimeStamp(id, out CulturedDateTime timeStamp))
                        lineItem.SnapshotDate = timeStamp;

                    loadedLineItems.Add(lineItem);
                }
            }

            // Ids were produced by int.ToString, so int.Parse round-trips them and sorting is
            // numeric: "9" comes before "10".
            foreach (LineItemOption lineItem in loadedLineItems.OrderBy(x => int.Parse(x.Id)))
                AddOption(lineItem);
        }
    }
}
