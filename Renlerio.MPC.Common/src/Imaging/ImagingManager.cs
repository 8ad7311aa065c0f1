/*
 * Holds one dependency map per composition of a publish set, loaded from the XML files in that
 * publish set's folder. Name lookups return null for unknown compositions. The affected-by queries
 * ask every map in turn and collect the compositions that answer true. ClearCache rebuilds
 * everything from disk, which also drops dependencies recorded while scripts ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;
using Renlerio.Imaging.Lib.Model;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.Common.Imaging
{
    public class ImagingManager
    {
        /// <summary>
        /// Keyed by composition name and filled only through addComposition.
        /// </summary>
        private readonly CaseInsensitiveDictionary<ImagingDependencyMap> _cpqMap = new CaseInsensitiveDictionary<ImagingDependencyMap>();

        public ImagingManager(IPublishSetIdentifier publishSetIdentifier)
        {
            PublishSetIdentifier = publishSetIdentifier;
            loadCompositions();
        }

        public void ClearCache()
        {
            loadCompositions();
        }

        public Composition GetComposition(string compositionName)
        {
            return _cpqMap.ContainsKey(compositionName) ? _cpqMap[compositionName].Composition : null;
        }

        public ImagingDependencyMap GetDependencyMap(string compositionName)
        {
            return _cpqMap.ContainsKey(compositionName) ? _cpqMap[compositionName] : null;
        }

        /// <summary>
        /// Gives an empty list when no composition reads "catId.propId"; the order follows the
        /// map's enumeration.
        /// </summary>
        public IList<Composition> GetCompositionsAffectedByPropValue(string catId, string propId)
        {
            var list = new List<Composition>();
            foreach (var pair in _cpqMap)
            {
                if (pair.Value.PropertyValueAffectsComposition(catId, propId))
                {
                    list.Add(pair.Value.Composition);
                }
            }
            return list;
        }

        public IList<Composition> GetCompositionsAffectedByOptionSelection(string catId, string optId, int selIndex)
        {
            var list = new List<Composition>();
            foreach (var pair in _cpqMap)
            {
                if (pair.Value.OptionSelectionAffectsComposition(catId, optId, selIndex))
                {
                    list.Add(pair.Value.Composition);
                }
            }
            return list;
        }

        private void loadCompositions()
        {
            // The folder is the physical compositing path followed by the publish set GUID. When
            // that folder does not exist, the map is left empty.
            var compositionsPath = Path.Combine(WebPath.GetPath(WebPathEntry.SiteCompositingFolder, WebPathType.Physical), PublishSetIdentifier.PublishSetGuid.ToString());
            _cpqMap.Clear();
            if (Directory.Exists(compositionsPath))
            {
                var files = Directory.GetFiles(compositionsPath, "*.xml");
                foreach (var file in files)
                {
                    try
                    {
                        using (var compositionStream = File.OpenRead(file))
                        {
                            var composition = Composition.Deserialize(compositionStream);
                            addComposition(composition);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A file that fails to open or deserialize is logged by file name and
                        // skipped, so the remaining files still load.
                        Log.WriteException(ex, "Error loading composition '" + Path.GetFileName(file) + "'.");
                    }
                }
            }
        }

        /// <summary>
        /// When two files hold compositions with the same name, the one read first from
        /// Directory.GetFiles is kept and later ones are ignored.
        /// </summary>
        private void addComposition(Composition composition)
        {
            if (_cpqMap.ContainsKey(composition.Name))
            {
                return;
            }
            _cpqMap.Add(composition.Name, new ImagingDependencyMap(composition));
        }

        public IPublishSetIdentifier PublishSetIdentifier
        {
            get;
        }
    }
}
