using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using Renlerio.Imaging.Lib.Core.Serialization;
using Renlerio.Imaging.Lib.Scripting;

namespace Renlerio.Imaging.Lib.Core
{
	/// <summary>
	/// Allows for compound drawing elements to implicitly be drawn conditionally.
	/// </summary>
	[Serializable]
	[ContentProperty("Items")]
	public class Case : ImagingObject, IEvaluatable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Case"/> class.
		/// </summary>
		public Case()
		{
			// The collection is stored through the read-only key, so callers can change its
			// contents but never replace the list itself.
			ObservableCollection<ImagingObject> items;
			SetValue(ItemsPropertyKey, items = new ObservableCollection<ImagingObject>());
			// Subscribing here is what gives items added later a parent link back to this case.
			items.CollectionChanged += Items_CollectionChanged;
		}

		/// <summary>
		/// Handles the items collection changed event.
		/// </summary>
		/// <param name="sender">The event object.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing any arguments to the event.</param>
		private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Update the effect parent if one has not already been applied.
			if(e.NewItems != null)
			{
				// Set the parent for new items.
				foreach(ImagingObject item in e.NewItems)
				{
					// Change the selected child property so that we get proper change notifications.
					item.SetParent(this);
				}
			}

			// Update the effect parent if it was ours to begin with.
			if(e.OldItems != null)
			{
				// Unset the parent for old items.
				foreach(ImagingObject item in e.OldItems)
				{
					// Change the selected child property so that we get proper change notifications.
					if(item.GetParent() == this)
					{
						// The parent is cleared only when it still points here, so an item already
						// moved under another parent keeps that parent.
						item.SetParent(null);
					}
				}
			}
		}
		
		/// <summary>
		/// Evaluates the logic of the compound shape and determines which item(s) should be used as the logic result.
		/// </summary>
		[Scriptable]
		public object Evaluate()
		{
			// Holds the last true match. A later true condition replaces an earlier one.
			ImagingObject caseObj = null;
			ImagingObject defaultObj = null;

			foreach(var item in Items)
			{
				// If the default option has not been selected, determine if the option currently being evaluated is it.
				if(defaultObj == null && GetIsDefault(item))
				{
					// The first item flagged as default, through either the attached or the
					// CaseItem property, wins. Later default flags are ignored.
					defaultObj = item;
				}
					
				// Determine that we're evaluating a condition against a code item object.
				var condition = GetCondition(item);
				// For a CaseItem, its own Condition takes the place of the attached one read just
				// above.
				CaseItem caseItem = item as CaseItem;
				if(caseItem != null)
				{
					// Use the condition of the current case item.
					condition = caseItem.Condition;

					// If the default option has not been selected, determine if the option currently being evaluated is it.
					if(defaultObj == null && caseItem.IsDefault)
					{
						defaultObj = item;
					}
				}

				// If the evaluation value is evaluatable, extract its evaluated value.
				IEvaluatable evaluatableCondition = condition as IEvaluatable;
				if(evaluatableCondition != null)
				{
					// A single Evaluate call is made, so an evaluatable that returns another
					// evaluatable is not a match.
					condition = evaluatableCondition.Evaluate();
				}

				// Make sure that the evaluated value is a boolean type and determine if it is true. The last match is kept.
				// Only a real bool true matches. A string "true", a number or null never selects
				// an item.
				if(condition is bool && (bool)condition == true)
				{
					caseObj = item;
				}
			}

			// If there is no match, make sure to take the default item if one exists.
			if(caseObj == null && defaultObj != null)
			{
				// The default is used only when no condition matched, even if the default item
				// appears first in the list.
				caseObj = defaultObj;
			}

			// If we are using the item value option, attempt to extract an evaluation for it.
			if(caseObj != null)
			{
				CaseItem caseItem = caseObj as CaseItem;

				// If the item is a case item, use its evaluator to generate a value.
				if(caseItem != null)
				{
					// A CaseItem yields its value, evaluated once. Any other item is returned as
					// the object itself.
					IEvaluatable evaluatable = caseItem.Value as IEvaluatable;
					if(evaluatable != null)
					{
						return evaluatable?.Evaluate();
					}
					else
					{
						return caseItem.Value;
					}
				}
				else
				{
					// Return the case object.
					return caseObj;
				}
			}

			// If there was no match, return no match result.
			return null;
		}

		/// <summary>
		/// Target for the items declared by simple composite view markup.
		/// </summary>
		protected static readonly ImagingPropertyKey ItemsPropertyKey = ImagingProperty.RegisterReadOnly(
			"Items",
			typeof(IList<ImagingObject>),
			typeof(Case),
			null);

		/// <summary>
		/// Target for the items declared by simple composite view markup.
		/// </summary>
		public static readonly ImagingProperty ItemsProperty = ItemsPropertyKey.Property;

		/// <summary>
		/// Gets the basic items available in the composite shape.
		/// </summary>
		public IList<ImagingObject> Items
		{
			get { return (IList<ImagingObject>)GetValue(ItemsProperty); }
		}

		/// <summary>
		/// Gets the default property, which represents the <see cref="IsDefaultProperty"/>.
		/// </summary>
		public static readonly ImagingProperty IsDefaultProperty =
			ImagingProperty.RegisterAttached("IsDefault", typeof(bool), typeof(Case), false);

		/// <summary>
		/// Sets the value of <see cref="IsDefaultProperty"/> on a specified <see cref="ImagingObject"/> instance.
		/// </summary>
		/// <param name="obj">The object to set the value on.</param>
		/// <param name="value">The value to give the property.</param>
		public static void SetIsDefault(ImagingObject obj, bool value)
		{
			obj.SetValue(IsDefaultProperty, value);
		}

		/// <summary>
		/// Gets the value of <see cref="IsDefaultProperty"/> from a specified <see cref="ImagingObject"/> instance.
		/// </summary>
		/// <param name="obj">The object to get the value from.</param>
		/// <returns>The value of the property on the specified object.</returns>
		public static bool GetIsDefault(ImagingObject obj)
		{
			return (bool)obj.GetValue(IsDefaultProperty);
		}

		/// <summary>
		/// Gets the condition property, which represents the <see cref="ConditionProperty"/>.
		/// </summary>
		public static readonly ImagingProperty ConditionProperty =
			ImagingProperty.RegisterAttached("Condition", typeof(IEvaluatable), typeof(Case), null);

		/// <summary>
		/// Sets the value of <see cref="ConditionProperty"/> on a specified <see cref="ImagingObject"/> instance.
		/// </summary>
		/// <param name="obj">The object to set the value on.</param>
		/// <param name="value">The value to give the property.</param>
		public static void SetCondition(ImagingObject obj, IEvaluatable value)
		{
			obj.SetValue(ConditionProperty, value);
		}

		/// <summary>
		/// Gets the value of <see cref="ConditionProperty"/> from a specified <see cref="ImagingObject"/> instance.
		/// </summary>
		/// <param name="obj">The object to get the value from.</param>
		/// <returns>The value of the property on the specified object.</returns>
		public static object GetCondition(ImagingObject obj)
		{
			return obj.GetValue(ConditionProperty);
		}
	}
}
