using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

#pragma warning disable 169

namespace Renlerio.Imaging.Lib.Core
{
    /// <summary>
    /// Set of conditions that can be evaluated as true or false.
    /// </summary>
    /// <remarks>
    /// When a ConditionSet undergoes serialization and deserialization, the copy does *not* preserve reference identity. 
    /// If you save off your <em>ConditionSet</em> that has instances of the Layout's <em>ImageObject</em> or <em>ListObject</em> as conditions, 
    /// the deserialized <em>ConditionSet</em> will refer to a different set of instances not matching the new Layout created from the 
    /// deserialized <em>ConditionSet</em>.
    /// </remarks>
    [Serializable]
    [Serialization.ContentProperty("Criteria")]
    public class ConditionSet : ImagingObject, IEvaluatable
    {
        /// <summary>
        /// Initializes a new ConditionSet instance
        /// </summary>
        public ConditionSet()
        {
            // The collection is created and hooked before it is stored, so items added later
            // through Criteria always get this set as parent.
            ObservableCollection<IEvaluatable> val = new ObservableCollection<IEvaluatable>();
            val.CollectionChanged += Criteria_CollectionChanged;
            SetValue(CriteriaPropertyKey, val);
        }

        /// <summary>
        /// Initializes a new ConditionSet instance with the specified logical operator
        /// </summary>
        public ConditionSet(LogicalOperator logicalOperator)
            : this()
        {
            // Runs after the parameterless constructor, so Criteria already exists when Match is
            // set.
            Match = logicalOperator;
        }

        private void Criteria_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //new items need their parent set, removed items need to have their parent cleared if they are being removed from this object
            if (e.NewItems != null)
            {
                // Every added item must be an ImagingObject; any other IEvaluatable makes this
                // cast throw.
                foreach (ImagingObject newItem in e.NewItems)
                {
                    newItem.SetParent(this);
                }
            }
            if (e.OldItems != null)
            {
                foreach (ImagingObject oldItem in e.OldItems)
                {
                    // An item may have been moved under another parent already; only clear the
                    // link if it still points here.
                    if (oldItem.GetParent() == this)
                    {
                        oldItem.ClearParent();
                    }
                }
            }
        }

        /// <summary>
        /// Evaluates if a condition set is true. The conditions are evaluated depending on the logical operator.
        /// </summary>
        /// <returns>True/False or equality within the set</returns>
        [Scripting.Scriptable]
        public object Evaluate()
        {
            // Boxed once so Equals compares against a boxed true for results that are not bool.
            object isTrue = true;
            object isFalse = false;
            // And 
            if (Match == LogicalOperator.And) 
            {
                // And: the first result that is false, or is not a bool and does not equal true,
                // ends the loop. An empty Criteria returns true.
                foreach (IEvaluatable condition in Criteria)
                {
                    object res = condition.Evaluate();
                    if ((res is Boolean && !(bool)res) || (!(res is bool) && !isTrue.Equals(res)))
                    {
                        return isFalse;
                    }
                }
                return isTrue;
                //Or Logical operator section
            }
            {
                // Or: the first true result ends the loop. An empty Criteria returns false.
                foreach (IEvaluatable condition in Criteria)
                {
                    object res = condition.Evaluate();
                    if ((res is bool && (bool)res) || (isTrue.Equals(res)))
                    {
                        return isTrue;
                    }
                }

                return isFalse;
            }
        }

        /// <summary>
        /// The conditions that makeup the set. Evaluation of the conditions are based on the Match property.
        /// </summary>
        public System.Collections.Generic.IList<IEvaluatable> Criteria
        {
            get { return (System.Collections.Generic.IList<IEvaluatable>) GetValue(CriteriaProperty); }
        }

        /// <summary>
        /// The Match condition
        /// </summary>
        public LogicalOperator Match
        {
            get { return (LogicalOperator) GetValue(MatchProperty); }
            set { SetValue(MatchProperty, value); }
        }

        /// <summary>
        /// Property Key for the property that returns the criteria that are in this ConditionSet
        /// </summary>
        protected static readonly ImagingPropertyKey CriteriaPropertyKey =
            ImagingProperty.RegisterReadOnly("Criteria", typeof (System.Collections.Generic.IList<IEvaluatable>),
                typeof (ConditionSet));

        /// <summary>
        /// Property that retrieves the the criteria that are in this ConditionSet.
        /// </summary>
        public static readonly ImagingProperty CriteriaProperty = CriteriaPropertyKey.Property;

        /// <summary>
        /// Property that identifies how the conditions are to be evaluated.
        /// <para>LogicalOperator.And = 0</para>
        /// </summary>
        public static readonly ImagingProperty MatchProperty =
            ImagingProperty.Register("Match", typeof (LogicalOperator), typeof (ConditionSet), LogicalOperator.And);
    }
}
