#region

using System;
using System.Collections.Generic;
using System.Linq;

using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.PropertyMappings.DataValidation.Results;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;

#endregion

namespace Renlerio.MPC.Common.Integration.PropertyMappings.DataValidation
{
    /// <summary>Responsible for validating the structure of a mapping set and each property/relationship in that mapping set.</summary>
    public class MappingsValidatorBase
    {
        /// <summary>Gets or sets the function that will be used to get the property captions for validation messages.</summary>
        /// <value>A <see cref="Func{T,TResult}"/> that takes a type and the property name and returns a caption for that property.</value>
        /// <seealso cref="Func{T,TResult}"/>
        public Func<Type, String, String> PropertyCaptionProvider { get; set; }

        /// <summary>Gets or sets the function that will be used to provide a property data type based upon a reference id.</summary>
        /// <value>
        /// A <see cref="Func{T,TResult}"/> that takes in a reference id and returns the <see cref="PropertyDataType"/> that corresponds to it.
        /// </value>
        /// <seealso cref="Func{T,TResult}"/>
        /// <seealso cref="PropertyDataType"/>
        public Func<String, PropertyDataType> PropertyDataTypeProvider { get; set; }


        /// <summary>Gets a property caption by invoking the provided <see cref="PropertyCaptionProvider"/><c>Func</c> delegate if set, otherwise by returning the unfriendly property name.</summary>
        /// <param name="declaringType">
        /// A <see cref="Type"/> object containing the <see cref="PropertyInfo"/> <c>metadata</c> for the model containing the specified <paramref name="propertyName"/>.
        /// </param>
        /// <param name="propertyName">A <see cref="System.String"/> containing the unfriendly name of the property to get a friendly caption for.</param>
        /// <returns>A <see cref="System.String"/> containing a friendly version of the property name.</returns>
        /// <remarks>A backup consideration is made if the <see cref="PropertyCaptionProvider"/> is null, which is to return the <paramref name="propertyName"/> as passed in.</remarks>
        protected String GetPropertyCaption(Type declaringType, String propertyName) { return this.PropertyCaptionProvider?.Invoke(declaringType, propertyName) ?? propertyName; }

        /// <summary>
        /// Responsible for validating the entire structure of a collection of <see cref="MappingSetBase"/> objects, and any child objects
        /// contained within that structure on the properties and collections.
        /// </summary>
        /// <param name="mappingSets">An <see cref="IEnumerable{T}"/> collection of <see cref="MappingSetBase"/> objects to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateMappings(IEnumerable<MappingSetBase> mappingSets)
        {
            // Null input yields null, not an empty sequence. Every Validate* overload here follows
            // the same rule.
            if (mappingSets == null)
            {
                return null;
            }

            var results = new List<MappingValidationResult>();

            // Each caption is resolved once, before looping, through the caption provider or the
            // raw property name.
            var propIDCaption = this.GetPropertyCaption(typeof(MappedInboundPropModel), nameof(MappedInboundPropModel.PropID));
            var inboundSets = new List<IEnumerable<MappedInboundPropModel>>();

            foreach (var mappingSet in mappingSets)
            {
                results.AddRange(this.ValidateMappings(mappingSet));
                if (mappingSet is MappingInboundSet inboundSet)
                {
                    inboundSets.Add(this.recurse_FlattenInboundProps(inboundSet));
                }
            }

            // This check spans every inbound set passed in, while the per-set duplicate check only
            // looks within one set. The grouping ignores TypeCondition and keeps groups of one. A
            // single-member group can never hold a mismatched DataType, so it adds nothing.
            var allInboundProps = inboundSets.Flatten();
            var dupedPropIDs = allInboundProps
                .Where(prop => !String.IsNullOrWhiteSpace(prop.PropID))
                .GroupBy(prop => prop.PropID.ToLower());

            foreach (var dupeGrouping in dupedPropIDs)
            {
                var firstDataType = dupeGrouping.FirstOrDefault()?.DataType;
                // Every member of a mixed group is warned, including the first one that set the
                // comparison type. For example, three "Qty" props typed Number, Number and Text
                // yield three warnings.
                if (dupeGrouping.Any(prop => prop.DataType != firstDataType))
                {
                    foreach (var prop in dupeGrouping)
                    {
                        results.Add(
                            new MappingValidationResult(
                                prop,
                                $"It is strongly recommended that properties with the same {propIDCaption} be the same data type.",
                                nameof(MappedInboundPropModel.PropID),
                                ValidationResultType.Warning));
                    }
                }
            }

            return this.CombineSuccessResults(results);
        }

        /// <summary>
        /// Responsible for validating the structure of a <see cref="MappingSetBase"/> and any child properties and collections contained as
        /// part of that mapping set.
        /// </summary>
        /// <param name="mappingSet">An object that is derived from <see cref="MappingSetBase"/> that contains the mapping information to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateMappings(MappingSetBase mappingSet)
        {
            if (mappingSet == null)
            {
                return null;
            }

            List<MappingValidationResult> results = new List<MappingValidationResult>();

            // A deleted set yields an empty list, not a Success marker, so its parent sees no
            // entries from it.
            if (mappingSet.IsDeleted)
            {
                return results;
            }

            if (String.IsNullOrWhiteSpace(mappingSet.IntegrationType))
            {
                results.Add(this.GetIsRequiredValidationResult(mappingSet, nameof(mappingSet.IntegrationType), ValidationResultType.Error));
            }

            if (String.IsNullOrWhiteSpace(mappingSet.EntityType))
            {
                results.Add(this.GetIsRequiredValidationResult(mappingSet, nameof(mappingSet.EntityType), ValidationResultType.Error));
            }

            if (mappingSet is MappingInboundSet inboundSet)
            {
                results.AddRange(this.ValidateInboundSet(inboundSet));
            }

            if (mappingSet is MappingOutboundSet outboundSet)
            {
                results.AddRange(this.ValidateOutboundSet(outboundSet));
            }

            return this.CombineSuccessResults(results);
        }

        /// <summary>Responsible for validating all properties, collections, and child objects that are part of an <see cref="MappingInboundSet"/> mapping set.</summary>
        /// <param name="mappingSet">An object that is derived from <see cref="MappingInboundSet"/> containing the mapping information to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateInboundSet(MappingInboundSet mappingSet)
        {
            if (mappingSet == null)
            {
                return null;
            }

            List<MappingValidationResult> results = new List<MappingValidationResult>();

            if (mappingSet.IsDeleted)
            {
                return results;
            }

            if (mappingSet.HasRelationships)
            {
                foreach (var relationship in mappingSet.Relationships)
                {
                    results.AddRange(this.ValidateRelationship(relationship));
                }
            }

            if (mappingSet.HasProperties)
            {
                foreach (var inboundProp in mappingSet.Properties)
                {
                    results.AddRange(this.ValidateInboundProperty(inboundProp));
                }
            }

            var propIDCaption = this.GetPropertyCaption(typeof(MappedInboundPropModel), nameof(MappedInboundPropModel.PropID));

            var allProps = this.recurse_FlattenInboundProps(mappingSet).ToArray();

            // Duplicates are keyed on the lowercased PropID together with the parent
            // relationship's TypeCondition. Top-level properties have a non-relationship parent,
            // so their TypeCondition part is null. The same PropID under relationships with
            // different type conditions is therefore not a duplicate. Groups of one are dropped.
            var duplicatePropIDGroupings = allProps
                .Where(prop => !prop.IsDeleted && !String.IsNullOrWhiteSpace(prop.PropID))
                .GroupBy(
                    prop => new
                    {
                        PropID = prop.PropID.ToLower(),
                        TypeCondition = (prop.Parent as MappedRelationshipModel)?.TypeCondition
                    })
                .Where(grp => grp.Count() > 1);

            foreach (var dupeGrouping in duplicatePropIDGroupings)
            {
                foreach (var inboundProp in dupeGrouping)
                {
                    // Only the Envs of the duplicate group count, one per member, so two members
                    // sharing one Env contribute that Env twice.
                    var matchedEnvCount = dupeGrouping.Select(prop => prop.Env).Count(environment => inboundProp.IsValidForEnvironment(environment));
                    // A property is flagged only when more than one environment entry applies to
                    // it. A PropID repeated across properties that each cover a single distinct
                    // environment is not an error.
                    if (matchedEnvCount > 1)
                    {
                        results.Add(
                            new MappingValidationResult(
                                inboundProp,
                                $"Duplicate {propIDCaption}: '{inboundProp.PropID}' - This should be unique for any given configurable entity and environment name combination.",
                                new[]
                                {
                                    nameof(MappedInboundPropModel.PropID), nameof(MappedInboundPropModel.Env)
                                },
                                ValidationResultType.Error));
                    }
                }
            }

            return this.CombineSuccessResults(results);
        }

        /// <summary>
        /// This yields live inbound properties from the set and from every nested relationship,
        /// depth first, with the set's own properties before those of its relationships. A property
        /// is skipped if it or its direct parent is deleted. A deleted relationship therefore hides
        /// its own properties, and its nested ones are filtered again at each level. A null set
        /// yields nothing.
        /// </summary>
        private IEnumerable<MappedInboundPropModel> recurse_FlattenInboundProps(IInboundPropSet propertySet)
        {
            if (propertySet == null)
            {
                yield break;
            }

            if (propertySet.HasProperties)
            {
                foreach (var inboundProp in propertySet.Properties)
                {
                    if (!inboundProp.IsDeleted && !inboundProp.Parent.IsDeleted)
                    {
                        yield return inboundProp;
                    }
                }
            }

            if (propertySet is IRelationshipSet relationshipSet && relationshipSet.HasRelationships)
            {
                foreach (var relationship in relationshipSet.Relationships)
                {
                    foreach (var inboundProp in this.recurse_FlattenInboundProps(relationship))
                    {
                        if (!inboundProp.IsDeleted && !inboundProp.Parent.IsDeleted)
                        {
                            yield return inboundProp;
                        }
                    }
                }
            }
        }

        /// <summary>Responsible for validating all properties, collections, and child objects that are part of an <see cref="MappingOutboundSet"/> mapping set.</summary>
        /// <param name="mappingSet">An object that is derived from <see cref="MappingOutboundSet"/> containing the mapping information to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateOutboundSet(MappingOutboundSet mappingSet)
        {
            if (mappingSet == null)
            {
                return null;
            }

            List<MappingValidationResult> results = new List<MappingValidationResult>();

            if (mappingSet.IsDeleted)
            {
                return results;
            }

            if (mappingSet.HasEntities)
            {
                foreach (var entity in mappingSet.Entities)
                {
                    results.AddRange(this.ValidateEntityBase(entity));
                }
            }

            if (mappingSet.HasReferenceEntities)
            {
                foreach (var relationship in mappingSet.ReferenceEntities)
                {
                    results.AddRange(this.ValidateEntityBase(relationship));
                }
            }

            return this.CombineSuccessResults(results);
        }

        /// <summary>Responsible for validating a <see cref="MappedRelationshipModel"/> object.</summary>
        /// <param name="relationship">A <see cref="MappedRelationshipModel"/> containing the information to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateRelationship(MappedRelationshipModel relationship)
        {
            if (relationship == null)
            {
                return null;
            }

            List<MappingValidationResult> results = new List<MappingValidationResult>();

            if (relationship.IsDeleted)
            {
                return results;
            }

            if (String.IsNullOrWhiteSpace(relationship.EntityType))
            {
                results.Add(this.GetIsRequiredValidationResult(relationship, nameof(relationship.EntityType), ValidationResultType.Error));
            }

            if (relationship.HasRelationships)
            {
                foreach (var childRelationship in relationship.Relationships)
                {
                    results.AddRange(this.ValidateRelationship(childRelationship));
                }
            }

            if (relationship.HasProperties)
            {
                foreach (var relatedInboundProp in relationship.Properties)
                {
                    results.AddRange(this.ValidateInboundProperty(relatedInboundProp));
                }
            }

            // A relationship with no keys gets only a warning. Its keys are validated only when at
            // least one exists.
            if (relationship.HasKeys)
            {
                foreach (var relationshipKey in relationship.Keys)
                {
                    results.AddRange(this.ValidateRelationshipKey(relationshipKey));
                }
            }
            else
            {
                results.Add(
                    new MappingValidationResult(
                        relationship,
                        "At least one key is required for inbound related entities.",
                        nameof(relationship.Keys),
                        ValidationResultType.Warning));
            }

            return this.CombineSuccessResults(results);
        }

        /// <summary>Responsible for validating a <see cref="MappedRelationshipKeyModel"/> object.</summary>
        /// <param name="relationshipKey">A <see cref="MappedRelationshipKeyModel"/> containing the information to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateRelationshipKey(MappedRelationshipKeyModel relationshipKey)
        {
            if (relationshipKey == null)
            {
                return null;
            }

            List<MappingValidationResult> results = new List<MappingValidationResult>();

            if (relationshipKey.IsDeleted)
            {
                return results;
            }

            if (String.IsNullOrWhiteSpace(relationshipKey.TargetAttr))
            {
                results.Add(this.GetIsRequiredValidationResult(relationshipKey, nameof(relationshipKey.TargetAttr), ValidationResultType.Error));
            }

            if (String.IsNullOrWhiteSpace(relationshipKey.SourceAttr))
            {
                results.Add(this.GetIsRequiredValidationResult(relationshipKey, nameof(relationshipKey.SourceAttr), ValidationResultType.Error));
            }

            return this.CombineSuccessResults(results);
        }

        /// <summary>Responsible for validating a <see cref="MappedInboundPropModel"/> object.</summary>
        /// <param name="inboundProp">A <see cref="MappedInboundPropModel"/> containing the information to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateInboundProperty(MappedInboundPropModel inboundProp)
        {
            if (inboundProp == null)
            {
                return null;
            }

            List<MappingValidationResult> results = new List<MappingValidationResult>();

            if (inboundProp.IsDeleted)
            {
                return results;
            }

            if (String.IsNullOrWhiteSpace(inboundProp.PropID))
            {
                results.Add(this.GetIsRequiredValidationResult(inboundProp, nameof(inboundProp.PropID), ValidationResultType.Error));
            }

            var attributeNameCaption = this.GetPropertyCaption(inboundProp.GetType(), nameof(inboundProp.AttributeName));
            var defaultValueCaption = this.GetPropertyCaption(inboundProp.GetType(), nameof(inboundProp.DefaultValue));
            var propIDCaption = this.GetPropertyCaption(inboundProp.GetType(), nameof(inboundProp.PropID));

            if (!String.IsNullOrWhiteSpace(inboundProp.PropID) && !this.ValidateIdentifier(inboundProp.PropID))
            {
                results.Add(
                    new MappingValidationResult(
                        inboundProp,
                        propIDCaption + " '" + inboundProp.PropID + "' is not a valid identifier. Please include only letters, numbers, and underscores.",
                        new[]
                        {
                            nameof(inboundProp.PropID)
                        },
                        ValidationResultType.Error));
            }

            // Either an attribute source or a default is needed so the property always has a
            // value. Both may be given.
            if (String.IsNullOrWhiteSpace(inboundProp.AttributeName) && String.IsNullOrWhiteSpace(inboundProp.DefaultValue))
            {
                results.Add(
                    new MappingValidationResult(
                        inboundProp,
                        attributeNameCaption + " or " + defaultValueCaption + " (or both) must be provided.",
                        new[]
                        {
                            nameof(inboundProp.AttributeName),
                            nameof(inboundProp.DefaultValue)
                        },
                        ValidationResultType.Error));
            }

            // IsSystemPropID returns false for a blank PropID, so this never duplicates the
            // required-field error.
            if (this.IsSystemPropID(inboundProp.PropID))
            {
                results.Add(
                    new MappingValidationResult(
                        inboundProp,
                        propIDCaption + ": " + inboundProp.PropID + " collides with a system property, it is recommended to pick a new ID.",
                        nameof(inboundProp.PropID),
                        ValidationResultType.Warning));
            }

            if (!this.ValidateInboundDefaultValueDataType(inboundProp.DataType, inboundProp.DefaultValue))
            {
                results.Add(
                    new MappingValidationResult(
                        inboundProp,
                        $"'{inboundProp.DefaultValue}' is invalid for data type: {inboundProp.DataType}",
                        nameof(inboundProp.DefaultValue),
                        ValidationResultType.Error));
            }

            return this.CombineSuccessResults(results);
        }

        protected Boolean ValidateIdentifier(String identifier, Boolean allowPeriod = false)
        {
            if (String.IsNullOrWhiteSpace(identifier))
            {
                return false;
            }

            if (identifier.Any(c => !Char.IsLetterOrDigit(c) && c != '_' && (!allowPeriod || c != '.')))
            {
                return false;
            }

            return true;
        }

        /// <summary>Responsible for validating a <see cref="MappedEntityModelBase"/> object.</summary>
        /// <param name="entity">A <see cref="MappedEntityModelBase"/> containing the information to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateEntityBase(MappedEntityModelBase entity)
        {
            if (entity == null)
            {
                return null;
            }

            List<MappingValidationResult> results = new List<MappingValidationResult>();

            if (entity.IsDeleted)
            {
                return results;
            }

            if (String.IsNullOrWhiteSpace(entity.Type))
            {
                results.Add(this.GetIsRequiredValidationResult(entity, nameof(entity.Type), ValidationResultType.Error));
            }

            // A base entity that is neither full nor reference still gets the Type check and the
            // duplicate mapping check.
            if (entity is MappedEntityModel completeEntity)
            {
                results.AddRange(this.ValidateEntity(completeEntity));
            }
            else if (entity is MappedReferenceEntityModel referenceEntity)
            {
                results.AddRange(this.ValidateReferenceEntity(referenceEntity));
            }

            if (entity.HasMappings)
            {
                // find out which outbound properties map to the same attribute name
                IEnumerable<IGrouping<String, MappedOutboundPropModel>> dupedMappingValues = entity.Mappings
                    .Where(mapping => !mapping.IsDeleted && !String.IsNullOrWhiteSpace(mapping.TargetAttributeName))
                    .GroupBy(mapping => mapping.TargetAttributeName.ToLower())
                    .Where(grp => grp.Count() > 1);

                foreach (var dupeGrouping in dupedMappingValues)
                {
                    // When exactly one mapping in a clash targets a series, it is taken to
                    // override the rest. Only that mapping is warned, and the env and host header
                    // checks below are skipped for the group.
                    var seriesMappingValues = dupeGrouping.Where(m => !String.IsNullOrEmpty(m.SeriesID)).ToList();
                    if (seriesMappingValues.Count == 1)
                    {
                        var seriesMappingValue = seriesMappingValues[0];

                        results.Add(
                            new MappingValidationResult(
                                seriesMappingValue,
                                $"Series specific mapping for attribute '{seriesMappingValue.TargetAttributeName}' will override non-series specific mappings to the same attribute.",
                                nameof(seriesMappingValue.TargetAttributeName),
                                ValidationResultType.Warning));
                    }
                    else
                    {
                        // With zero or several series mappings, a warning is raised for mappings
                        // that repeat the same Env and SeriesID pair.
                        var questionableSeriesDupedValues = dupeGrouping
                            .GroupBy(mapping => new { mapping.Env, mapping.SeriesID })
                            .Where(grp => grp.Count() > 1);

                        foreach (var mapping in questionableSeriesDupedValues.SelectMany(x => x))
                        {
                            results.Add(
                                new MappingValidationResult(
                                    mapping,
                                    $"Attribute: '{mapping.TargetAttributeName}' is set to be written multiple times, this can produce unexpected results.",
                                    nameof(mapping.TargetAttributeName),
                                    ValidationResultType.Warning));
                        }


                        // Adding HostHeaderName to the key raises an error instead. A mapping
                        // caught by both groupings receives both the warning above and this error.
                        var questionableDupedValues = dupeGrouping.GroupBy(mapping => new { mapping.HostHeaderName, mapping.Env, mapping.SeriesID })
                            .Where(grp => grp.Count() > 1);

                        foreach (var mapping in questionableDupedValues.SelectMany(x => x))
                        {
                            results.Add(
                                new MappingValidationResult(
                                    mapping,
                                    $"Host Header Name: '{mapping.HostHeaderName}' is set multiple times for the same Series.",
                                    nameof(mapping.TargetAttributeName),
                                    ValidationResultType.Error));
                        }
                    }
                }
            }

            return this.CombineSuccessResults(results);
        }

        /// <summary>Responsible for validating a <see cref="MappedEntityModel"/> object.</summary>
        /// <param name="entity">A <see cref="MappedEntityModel"/> containing the information to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateEntity(MappedEntityModel entity)
        {
            if (entity == null)
            {
                return null;
            }

            List<MappingValidationResult> results = new List<MappingValidationResult>();

            if (entity.IsDeleted)
            {
                return results;
            }

            if (entity.HasMappings)
            {
                foreach (var attribute in entity.Mappings)
                {
                    results.AddRange(this.ValidateMappedAttribute(attribute));
                }
            }

            return this.CombineSuccessResults(results);
        }

        /// <summary>Responsible for validating a <see cref="MappedReferenceEntityModel"/> object.</summary>
        /// <param name="entity">A <see cref="MappedReferenceEntityModel"/> containing the information to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateReferenceEntity(MappedReferenceEntityModel entity)
        {
            if (entity == null)
            {
                return null;
            }

            List<MappingValidationResult> results = new List<MappingValidationResult>();

            if (entity.IsDeleted)
            {
                return results;
            }

            if (entity.HasMappings)
            {
                foreach (var attribute in entity.Mappings)
                {
                    results.AddRange(this.ValidateMappedAttribute(attribute));
                }
            }

            // Reference entities recurse through ValidateEntityBase, so nested ones receive the
            // duplicate checks as well.
            if (entity.HasReferenceEntities)
            {
                foreach (var referencedEntity in entity.ReferenceEntities)
                {
                    results.AddRange(this.ValidateEntityBase(referencedEntity));
                }
            }

            return this.CombineSuccessResults(results);
        }

        /// <summary>Responsible for validating a <see cref="MappedOutboundPropModel"/> object.</summary>
        /// <param name="mapping">A <see cref="MappedOutboundPropModel"/> containing the information to validate.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> collection of <see cref="MappingValidationResult"/> objects containing the results of the validation.</returns>
        public virtual IEnumerable<MappingValidationResult> ValidateMappedAttribute(MappedOutboundPropModel mapping)
        {
            if (mapping == null)
            {
                return null;
            }

            List<MappingValidationResult> results = new List<MappingValidationResult>();

            if (mapping.IsDeleted)
            {
                return results;
            }

            if (String.IsNullOrWhiteSpace(mapping.TargetAttributeName))
            {
                results.Add(this.GetIsRequiredValidationResult(mapping, nameof(mapping.TargetAttributeName), ValidationResultType.Error));
            }

            if (String.IsNullOrWhiteSpace(mapping.SourcePropID))
            {
                results.Add(this.GetIsRequiredValidationResult(mapping, nameof(mapping.SourcePropID), ValidationResultType.Error));
            }

            var sourcePropIDCaption = this.GetPropertyCaption(mapping.GetType(), nameof(mapping.SourcePropID));

            // Validate Source Prop ID Structure
            String propName = null;
            String propGroup = null;

            // A well-formed reference is split into propName and propGroup. These stay null when
            // the reference is blank or unresolvable, and the check below then skips the per-part
            // tests.
            if (!String.IsNullOrWhiteSpace(mapping.SourcePropID) && !MappedOutboundProp.TryResolvePropRef(mapping.SourcePropID, out propName, out propGroup))
            {
                results.Add(
                    new MappingValidationResult(
                        mapping,
                        sourcePropIDCaption + " '" + mapping.SourcePropID + "' is not a valid property reference. Please update this to be a valid property reference.",
                        new[]
                        {
                            nameof(mapping.SourcePropID)
                        },
                        ValidationResultType.Error));
            }

            // ReSharper disable once PossibleNullReferenceException
            if (!String.IsNullOrWhiteSpace(mapping.SourcePropID)
                && (!this.ValidateIdentifier(mapping.SourcePropID.Replace("[", String.Empty).Replace("]", String.Empty), true)
                    || (!String.IsNullOrWhiteSpace(propGroup) && !this.ValidateIdentifier(propGroup)) || (!String.IsNullOrWhiteSpace(propName) && !this.ValidateIdentifier(propName))))
            {
                results.Add(
                    new MappingValidationResult(
                        mapping,
                        sourcePropIDCaption + " '" + mapping.SourcePropID + "' is not a valid property reference. Please update this to be a valid property reference.",
                        new[]
                        {
                            nameof(mapping.SourcePropID)
                        },
                        ValidationResultType.Error));
            }

            if (mapping.ConfigAggregate != AggregateFunction.None && mapping.LineAggregate != AggregateFunction.None)
            {
                results.Add(
                    new MappingValidationResult(
                        mapping,
                        "Unable to specify both line level and configuration level aggregate functions, please choose one or the other.",
                        new[]
                        {
                            nameof(mapping.ConfigAggregate), nameof(mapping.LineAggregate)
                        },
                        ValidationResultType.Error));
            }

            // A default value is used only with the DefaultValue missing behavior. Any other
            // behavior keeps the value but warns that it is ignored.
            if (mapping.MissingBehavior != MissingBehavior.DefaultValue && !String.IsNullOrWhiteSpace(mapping.DefaultValue))
            {
                results.Add(
                    new MappingValidationResult(
                        mapping,
                        $"Default value will not be applied for missing behavior: '{mapping.MissingBehavior}'.",
                        nameof(mapping.DefaultValue),
                        ValidationResultType.Warning));
            }

            if (mapping.MissingBehavior == MissingBehavior.DefaultValue && String.IsNullOrWhiteSpace(mapping.DefaultValue))
            {
                results.Add(
                    new MappingValidationResult(
                        mapping,
                        "DefaultValue was specified as the missing behavior, but no default was provided.",
                        nameof(mapping.DefaultValue),
                        ValidationResultType.Warning));
            }

            // A blank default passes the type check, so this error fires only for a non-blank
            // default that fails to parse. The blank case is covered by the warning above.
            if (mapping.MissingBehavior == MissingBehavior.DefaultValue && !this.ValidateOutboundDefaultValueDataType(mapping.TargetDataType, mapping.DefaultValue))
            {
                results.Add(
                    new MappingValidationResult(
                        mapping,
                        $"Unable to convert default value '{mapping.DefaultValue}' to type: '{mapping.TargetDataType}'",
                        nameof(mapping.DefaultValue),
                        ValidationResultType.Error));
            }

            if (!mapping.IsPropDataTypeSet)
            {
                mapping.PropDataType = this.PropertyDataTypeProvider?.Invoke(mapping.SourcePropID) ?? mapping.PropDataType;
                mapping.IsPropDataTypeSet = false;
            }

            // A property data type left at the enum's default value is treated as unknown. A
            // warning is raised unless the target is text-like, which presumably accepts any
            // value.
            if (mapping.PropDataType == default(PropertyDataType) && !this.IsStringDataType(mapping.TargetDataType))
            {
                results.Add(
                    new MappingValidationResult(
                        mapping,
                        $"Runtime may be unable to convert '{mapping.PropDataType}' to type: '{mapping.TargetDataType}'",
                        nameof(mapping.TargetDataType),
                        ValidationResultType.Warning));
            }

            return this.CombineSuccessResults(results);
        }

        /// <summary>
        /// Memo counts as a string target as well as String, since any source value can be written
        /// to either.
        /// </summary>
        protected virtual Boolean IsStringDataType(MappedDataType targetDataType) { return targetDataType == MappedDataType.String || targetDataType == MappedDataType.Memo; }

        /// <summary>Gets a <see cref="MappingValidationResult" /> for a provided property where applicable.</summary>
        /// <param name="model">A <see cref="MappingsModelBase"/> object containing the property to validate.</param>
        /// <param name="propertyName">A <see cref="String"/> containing the name (or names) of the property or properties to validate.</param>
        /// <param name="resultType">A <see cref="ValidationResultType"/> containing the type of result to signal if validation fails.</param>
        /// <returns>A <see cref="MappingValidationResult"/> object containing the validation results.</returns>
        protected virtual MappingValidationResult GetIsRequiredValidationResult(MappingsModelBase model, String propertyName, ValidationResultType resultType = ValidationResultType.Error)
        {
            return new MappingValidationResult(model, $"{this.GetPropertyCaption(model.GetType(), propertyName)} is required.", propertyName, resultType);
        }

        /// <summary>Combines the results of a validation operation.</summary>
        /// <param name="results">An <see cref="IEnumerable{T}"/> containing the results of a validation operation.</param>
        /// <returns>A resulting <see cref="IEnumerable{T}"/> containing any validation results.</returns>
        /// <remarks>Unlike other results, <see cref="ValidationResultType.Success"/> results are omitted from the final output.</remarks>
        protected IEnumerable<MappingValidationResult> CombineSuccessResults(IList<MappingValidationResult> results)
        {
            if (results == null)
            {
                throw new ArgumentNullException(nameof(results));
            }

            if (results.Any(vr => vr != MappingValidationResult.Success))
            {
                // The filter is deferred over the caller's list, so later changes to that list
                // would show through. Every caller only builds a fresh local list and never
                // touches it again.
                return results.Where(vr => vr != MappingValidationResult.Success);
            }

            return MappingValidationResult.Success.ToEnumerable();
        }

        protected virtual Boolean ValidateInboundDefaultValueDataType(PropertyDataType dataType, String defaultValue)
        {
            // Null or empty defaults are always valid. Whitespace-only defaults reach the type
            // parsers, which reject them for Number, Boolean and DateTime.
            if (String.IsNullOrEmpty(defaultValue))
            {
                return true;
            }

            switch (dataType)
            {
                // An inbound DateTime default may be either a date string or a plain number.
                // Parsing uses the current culture.
                case PropertyDataType.DateTime:
                    return this.IsValidDateTime(defaultValue) || this.IsValidDouble(defaultValue);
                case PropertyDataType.Number:
                    return this.IsValidDouble(defaultValue);
                case PropertyDataType.Boolean:
                    return this.IsValidBool(defaultValue);
                case PropertyDataType.Text:
                default:
                    return true;
            }
        }

        protected virtual Boolean ValidateOutboundDefaultValueDataType(MappedDataType targetDataType, String defaultValue)
        {
            // Null or empty defaults are always valid. Integer must fit Int32. Decimal, Double and
            // Money are all checked as Double, so precision beyond Double is not validated.
            if (String.IsNullOrEmpty(defaultValue))
            {
                return true;
            }

            switch (targetDataType)
            {
                case MappedDataType.Integer:
                    return this.IsValidInt(defaultValue);
                case MappedDataType.DateTime:
                    return this.IsValidDateTime(defaultValue);
                case MappedDataType.Boolean:
                    return this.IsValidBool(defaultValue);
                case MappedDataType.Decimal:
                case MappedDataType.Double:
                case MappedDataType.Money:
                    return this.IsValidDouble(defaultValue);
                case MappedDataType.String:
                default:
                    return true;
            }
        }

        protected Boolean IsValidDateTime(String value)
        {
            DateTime dt;
            return DateTime.TryParse(value, out dt);
        }

        protected Boolean IsValidInt(String value)
        {
            int i;
            return Int32.TryParse(value, out i);
        }

        protected Boolean IsValidBool(String value)
        {
            Boolean b;
            return Boolean.TryParse(value, out b);
        }

        protected Boolean IsValidDouble(String value)
        {
            Double dbl;
            return Double.TryParse(value, out dbl);
        }

        protected Boolean IsSystemPropID(String propID)
        {
            if (String.IsNullOrWhiteSpace(propID))
            {
                return false;
            }

            SystemProperty sysProp;
            // The PropID is lowercased before parsing, and Enum.TryParse here is case-sensitive.
            // The lowercased form is compared against the SystemProperty names as they are
            // declared.
            return Enum.TryParse<SystemProperty>(propID.ToLower(), out sysProp);
        }
    }
}
