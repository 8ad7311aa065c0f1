using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Renlerio.TableDesigner.Support.Util
{
    /// <summary>
    /// Provides read-only access to a mapping of property ID names against arbitrary messages, which
    /// will be displayed as the "Test Data" for those properties on the query if the corresponding
    /// ExtensionQuery is tested in the configuration UI
    /// </summary>
    public sealed class ExtensionQuerySpecialJoinColumnsCollection
    {
        /// <summary>
        /// Raised for every Column change on any contained column, with the column passed in the
        /// event args.
        /// </summary>
        public event SpecialJoinColumnPropertyChangedEventHandler SpecialColumnPropertyChanged;

        private readonly List<SpecialJoinColumn> _items = new List<SpecialJoinColumn>(4);

        /// <summary>
        /// By default seeds the four columns that the Get...IdColumn methods look up by exact name;
        /// without them those methods always return null.
        /// </summary>
        public ExtensionQuerySpecialJoinColumnsCollection(bool initDefaultExtensionColumns = true)
        {
            if (initDefaultExtensionColumns)
            {
                AddSpecialJoinColumn("Option ID");
                AddSpecialJoinColumn("Category ID");
                AddSpecialJoinColumn("Model ID");
                AddSpecialJoinColumn("Series ID");
            }
        }

        /// <summary>
        ///     Returns the internal child node ID for Option ID, if mapped (otherwise,
        ///     null
        /// </summary>
        /// <returns>
        ///     Option ID column, if specified
        /// </returns>
        public string GetOptionIdColumn()
        {
            // Name match is ordinal and case-sensitive; the first entry wins if a name was added
            // twice.
            return
                _items.FirstOrDefault(itm => itm.Name == "Option ID")?.Column;
        }

        /// <summary>
        ///     Returns the internal child node ID for Category ID, if mapped (otherwise,
        ///     null
        /// </summary>
        /// <returns>
        ///     Category ID column, if specified
        /// </returns>
        public string GetCategoryIdColumn()
        {
            return
                _items.FirstOrDefault(itm => itm.Name == "Category ID")?.Column;
        }

        /// <summary>
        ///     Returns the internal child node ID for Model ID, if mapped (otherwise,
        ///     null
        /// </summary>
        /// <returns>
        ///     Model ID column, if specified
        /// </returns>
        public string GetModelIdColumn()
        {
            return
                _items.FirstOrDefault(itm => itm.Name == "Model ID")?.Column;
        }

        /// <summary>
        ///     Returns the internal child node ID for Series ID, if mapped (otherwise,
        ///     null
        /// </summary>
        /// <returns>
        ///     Series ID column, if specified
        /// </returns>
        public string GetSeriesIdColumn()
        {
            return
                _items.FirstOrDefault(itm => itm.Name == "Series ID")?.Column;
        }

        /// <summary>
        ///     Determines, if any column has TestData defined
        /// </summary>
        public bool HasTestData()
        {
            // A column counts only when both its Column and TestData are non-blank; TestData alone
            // is not enough.
            return
                _items.Any(item => !string.IsNullOrWhiteSpace(item.Column) && !String.IsNullOrWhiteSpace(item.TestData));
        }

        /// <summary>
        /// Duplicate names are not rejected; SetColumn and the getters then only ever reach the
        /// first one.
        /// </summary>
        public void AddSpecialJoinColumn(string columnName)
        {
            var newColumn = new SpecialJoinColumn(columnName);
            _items.Add(newColumn);
            // Subscribed for the collection's lifetime; items are never removed, so the handler is
            // never detached.
            newColumn.PropertyChanged += onColumnPropertyChanged;
        }

        /// <summary>
        /// Returns a snapshot array, so callers may not mutate the internal list and later
        /// additions are not reflected. With forTestData, uses the same filter as HasTestData.
        /// </summary>
        public IEnumerable<SpecialJoinColumn> EnumColumns(bool forTestData = false)
        {
            if (forTestData)
                return _items.Where(item => !string.IsNullOrWhiteSpace(item.Column) && !String.IsNullOrWhiteSpace(item.TestData))
                    .ToArray();
            else
                return _items.ToArray();
        }

        private void onColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copied to a local so a handler unsubscribing between the null check and the call
            // cannot cause a NullReferenceException.
            var evt = SpecialColumnPropertyChanged;
            if (evt != null)
                evt(this, new SpecialJoinColumnPropertyChangedEventArgs((SpecialJoinColumn)(sender), e.PropertyName));
        }

        public void SetColumn(string name, string column)
        {
            // Throws InvalidOperationException if no column has this exact name.
            var joinColumn = _items.First(itm => itm.Name == name);
            joinColumn.Column = column;
        }

        public delegate void SpecialJoinColumnPropertyChangedEventHandler(object sender, SpecialJoinColumnPropertyChangedEventArgs e);

        public sealed class SpecialJoinColumnPropertyChangedEventArgs : PropertyChangedEventArgs
        {
            public SpecialJoinColumn Column { get; }

            public SpecialJoinColumnPropertyChangedEventArgs(SpecialJoinColumn column, string propertyName)
                : base(propertyName)
            {
                Column = column;
            }
        }

        public sealed class SpecialJoinColumn : INotifyPropertyChanged
        {
            private readonly string _name;
            private string _column;

            /// <summary>
            /// Internal so only the collection creates columns, keeping every instance subscribed
            /// to onColumnPropertyChanged.
            /// </summary>
            internal SpecialJoinColumn(string name, string column = null, 
                string testData = null)
            {
                _name = name;
                _column = column;
                TestData = testData;
            }

            public string Name
            {
                get { return _name; }
            }

            public string Column
            {
                get { return _column; }
                set
                {
                    _column = value;
                    onPropertyChanged();
                }
            }

            /// <summary>
            /// Changes to TestData raise no notification; only Column does.
            /// </summary>
            public string TestData { get; set; }

            #region INPC Members

            public event PropertyChangedEventHandler PropertyChanged;

            private void onPropertyChanged([CallerMemberName] string property = null)
            {
                var evt = PropertyChanged;
                if (evt != null)
                    evt(this, new PropertyChangedEventArgs(property));
            }

            #endregion
        }
    }
}
