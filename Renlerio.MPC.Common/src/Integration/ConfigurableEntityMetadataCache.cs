/*
 * Loads the configurable entity definitions once, when the cache is constructed, and answers
 * lookups by integration type and entity name from that in-memory list. The definitions come from
 * the site's Integration\ConfigurableEntities.xml when that file exists, otherwise from the
 * embedded template resource. CacheDependencyFile reports the site file only in the first case.
 */
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.ConfigurableEntities;
using Renlerio.MPC.Common.StateManagement;
using System.IO;
using System.Linq;

namespace Renlerio.MPC.Common.Integration
{
    internal class ConfigurableEntityMetadataCache : MasterGlobalSyncObjBase
    {
        private readonly System.Collections.Generic.List<ConfigurableEntity> _configurableEntities;

        public ConfigurableEntityMetadataCache()
        {
            _configurableEntities = loadConfigurableEntities();
        }

        public ConfigurableEntity GetConfigurableEntity(string integrationType, string headerType)
        {
            // Returns the first entity matching both values, or null when none does.
            return _configurableEntities.FirstOrDefault(e => e.IntegrationType.IsEqualTo(integrationType) && e.EntityName.IsEqualTo(headerType));
        }

        private System.Collections.Generic.List<ConfigurableEntity> loadConfigurableEntities()
        {
            var siteResourceFile = getConfigEntitiesXmlFilePath();
            // The file check happens only here, at construction, so a file added later is not
            // picked up by this instance.
            var entityCtx = File.Exists(siteResourceFile)
                ? ConfigurableEntityContext.LoadFromFile(siteResourceFile)
                : ConfigurableEntityContext.LoadFromStream(getDefaultConfigurableEntities());
            return entityCtx.Entities.ToList();
        }

        private string getConfigEntitiesXmlFilePath()
        {
            return WebPath.GetPath(WebPathEntry.SiteResourcesFolder, @"Integration\ConfigurableEntities.xml", WebPathType.Physical);
        }


        private Stream getDefaultConfigurableEntities()
        {
            var assembly = GetType().Assembly;
            return assembly.GetManifestResourceStream("Renlerio.MPC.Common.Resources.ConfigurableEntities_Template.xml");
        }

        public override string CacheDependencyFile
        {
            get
            {
                var file = getConfigEntitiesXmlFilePath();
                // Null while the site file is absent, so no dependency file is reported while the
                // embedded template is in use.
                return File.Exists(file) ? file : null;
            }
        }
    }
}
