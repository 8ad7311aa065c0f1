using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Renlerio.MPC.Common.Integration.MSAx;                                        
using Renlerio.MPC.Common.Integration.MSAx.Configuration;
using Renlerio.MPC.Utilities;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax2009
{
    /// <summary>
    /// Extension helpers for the AX 2009 document entities and proxies that are built and filled
    /// through reflection.
    /// </summary>
    public static class Ax2009Extensions
    {
        /// <summary>
        /// Updates the actions on the specified DynamicEntity to the value specified
        /// </summary>
        public static void SetAction(this IEnumerable<DynamicEntity> entities, string value)
        {
            // A null or empty sequence returns without any change.
            if (entities == null || !entities.Any())
            {
                return;
            }

            foreach (DynamicEntity e in entities)
            {
                // Only entities that already expose an "action" property are changed; the others
                // are skipped without error.
                if (e.Properties.Contains("action"))
                {
                    e.SetValue("action", value, true);
                }
            }
        }

        /// <summary>
        ///  Update the notes to the newNoteText, appending or updating the existingLine. Also, remove notes associated with the specified AX config id
        /// </summary>
        /// <param name="newLine">The DynamicEntity save the note value to (SalesLineNotes, ProdBOMLineNotes, etc)</param>
        /// <param name="existingLine">The pre-existing document from AX (SalesLine, ProdBOMLine, etc)</param>
        /// <param name="noteCollectionType">The collection type of SalesLineNotes, ProdBOMLineNotes, etc</param>
        /// <param name="noteType">The concrete type of SalesLineNote, ProdBOMLineNote, etc</param>
        /// <param name="notesPropertyName">The name of the notes property (SalesLineNotes, ProdBOMLineNotes, etc)</param>
        /// <param name="noteText">The note text to update with</param>
        /// <param name="axConfigId">The pre-existing ax configuration id associated with the notes</param>
        public static void UpdateNotes(this DynamicEntity newLine, DynamicEntity existingLine, Type noteCollectionType, Type noteType, string notesPropertyName, string noteText, int axConfigId)
        {
            // the notes we will be on the document
            List<object> notes = new List<object>();

            // grab the existing notes on the existing dynamic entity passed in.
            IEnumerable<object> ns = null;
            // With no existing line, or no notes property on it, only the new notes from noteText
            // end up on the line.
            if (existingLine != null && existingLine.Properties.Contains(notesPropertyName))
            {
                ns = existingLine.Properties[notesPropertyName] as IEnumerable<object>;
            }

            if (ns != null)
            {
                foreach (object n in ns)
                {
                    // Every existing note is sent back as an update, so the service keeps notes
                    // this call does not own.
                    n.SetPropertyValue("action", "update");
                    n.SetPropertyValue("actionSpecified", true);

                    // Only notes that carry an ExpConfigLineId can be matched to this
                    // configuration; notes without one are always kept as updates.
                    if (n.GetPropertyValue<bool>("ExpConfigLineIdSpecified"))
                    {
                        // if the notes already had a configid on it. use that configid and not the passed in ax config id.
                        int nConfigId = n.GetPropertyValue<int>("ExpConfigLineId");

                        // if this config id is the same as the doc being passed in. THIS IS OUR NOTE. delete it.
                        if (nConfigId == axConfigId)
                        {
                            // Notes for this config id are deleted and then added again below from
                            // noteText, so repeated saves do not pile up duplicates.
                            n.SetPropertyValue("action", "delete");
                        }
                    }

                    // Deleted notes stay in the list, because the delete action has to be sent for
                    // the service to remove them.
                    notes.Add(n);
                }
            }

            // Each entry parsed from noteText becomes one new note; text that yields no entries
            // only leaves the updates and deletes.
            List<ExpDocuRef> expDocuRefs = ExpDocuRef.Parse(noteText, AxSettings.NoteDelimiter);
            foreach (ExpDocuRef expDocuRef in expDocuRefs)
            {
                object sdn = Activator.CreateInstance(noteType);
                sdn.SetPropertyValue("Name", expDocuRef.Name);
                sdn.SetPropertyValue("Notes", expDocuRef.Note);
                // New notes are tagged with axConfigId, which lets the next call find and replace
                // them.
                sdn.SetPropertyValue("ExpConfigLineId", axConfigId);
                sdn.SetPropertyValue("ExpConfigLineIdSpecified", true);
                sdn.SetPropertyValue("Restriction", "External");
                sdn.SetPropertyValue("RestrictionSpecified", true);
                sdn.SetPropertyValue("TypeId", expDocuRef.TypeId);
                // Every "...Specified" flag is set next to its value, since the serializer leaves
                // out fields whose flag is false.
                sdn.SetPropertyValue("action", "create");
                sdn.SetPropertyValue("actionSpecified", true);
                notes.Add(sdn);
            }

            // update the line from the AXD
            IList<object> pld_collection = Activator.CreateInstance(noteCollectionType, new object[] { notes.Count }) as IList<object>;
            // The collection type is built with a length of notes.Count and filled by index, so
            // noteCollectionType must take an int size and cast to IList<object>.
            for (int i = 0; i < notes.Count; i++)
            {
                object pld = notes[i];
                pld_collection[i] = pld;
            }

            // This replaces the whole notes collection on newLine; nothing already there is merged
            // in.
            newLine.Properties[notesPropertyName] = pld_collection;
        }

        /// <summary>
        /// Returns null, not an empty string, for a null object.
        /// </summary>
        public static string SafeToString(this object obj)
        {
            return obj != null ? obj.ToString() : null;
        }
    }
}
