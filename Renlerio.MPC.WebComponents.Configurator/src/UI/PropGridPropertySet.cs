using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    /// <summary>
    /// Holds a set of <see cref="PropertyBase"/>s to be assigned to controls.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Includes methods for "consuming" properties; used when directly assigning properties to controls,
    /// consuming is necessary to avoid assigning the same property to multiple controls.
    /// </para>
    /// <para>
    /// This class can support limited pre-rendering; certain control types can be marked as supporting
    /// pre-rendering and only that subset of controls will be returned.  Zero pre-renderable controls
    /// are allowed; in that case enquiring about pre-renderable controls will return an empty set.
    /// </para>
    /// </remarks>
    internal class PropGridPropertySet
    {
        /// <summary>
        /// Indexed in parallel with _consumed and, when present, _allowPreview; the constructors
        /// never copy or resize the array.
        /// </summary>
        private readonly PropertyBase[] _props;
        /// <summary>
        /// One flag per entry of _props, so a consumed flag always refers to the property at the
        /// same index.
        /// </summary>
        private bool[] _consumed;

        /// <summary>
        /// If this set tracks pre-renderable controls, this will be the inclusion mask;
        /// otherwise it will be null.
        /// </summary>
        private bool[] _allowPreview;

        /// <summary>
        /// Scan start for ConsumeNext; entries before it are all consumed, so the scan never has to
        /// look back until Reset sets it to zero.
        /// </summary>
        private int _position;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropGridPropertySet"/> class that
        /// sequentially iterates the specified properties.
        /// </summary>
        /// <param name="props">The properties to iterate.</param>
        public PropGridPropertySet(PropertyBase[] props)
        {
            _consumed = new bool[props.Length];
            _props = props;

            // Without preview flags no index is pre-renderable, so PreviewPeek always returns null
            // for this instance.
            PreviewCount = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropGridPropertySet"/> class that
        /// sequentially iterates the specified properties, allowing certain controls to be
        /// pre-rendered.
        /// </summary>
        /// <param name="props">The properties to iterate.</param>
        /// <param name="previewFlags">The flags that indicate which controls support preview (pre-rendering) at some point in the UI.</param>
        /// <remarks>
        /// Both parameters must be the same length; this method does not verify that precondition.
        /// </remarks>
        public PropGridPropertySet(PropertyBase[] props, bool[] previewFlags)
            : this(props)
        {
            // The array is stored as passed, not copied, so later changes by the caller alter
            // which properties count as previewable.
            _allowPreview = previewFlags;

            // Counted once here, so the count goes stale if the caller later edits the flag array.
            // For example, flags {true, false, true} give a PreviewCount of 2.
            PreviewCount = _allowPreview?.Where(ap => ap).Count() ?? 0;
        }

        /// <summary>
        /// Count of total nunmber of available properties.
        /// </summary>
        public int Count => _props.Length;

        /// <summary>
        /// Count of total number of pre-renderable controls.
        /// </summary>
        public int PreviewCount { get; }

        /// <summary>
        /// Provides the entire list of controls.
        /// </summary>
        public IEnumerable<PropertyBase> EnumProps() => _props;

        /// <summary>
        /// Retrieves a property without advancing.
        /// </summary>
        /// <param name="index">Index for the set.</param>
        /// <returns>The property at the indicated index.</returns>
        public PropertyBase Peek(int index) => _props[index];

        /// <summary>
        /// Retrieves a pre-renderable property, given an index into the pre-renderable
        /// controls. Does not advance the <see cref="ConsumeNext(out PropertyBase)"/> position.
        /// If the control at the indicated position is not preview-able, returns null.
        /// </summary>
        public PropertyBase PreviewPeek(int peekIndex)
        {
            // Maps the n-th true flag to its index in _props. For flags {false, true, true},
            // preview index 1 maps to index 2.
            int actualIndex(int previewIndex)
            {
                int pindex = 0;
                for (int n = 0; n < _allowPreview?.Length; n++)
                {
                    if (_allowPreview[n])
                    {
                        if (pindex == previewIndex)
                        { return n; }
                        ++pindex;
                    }
                }

                return -1;
            }

            // Rejects out-of-range preview indexes before the scan; this also covers the case with
            // no preview flags at all.
            if (PreviewCount <= 0 || peekIndex < 0 || peekIndex >= PreviewCount)
            {
                return null;
            }

            int actual = actualIndex(peekIndex);
            if (actual >= 0)
            {
                return _props[actual];
            }

            return null;
        }

        /// <summary>
        /// Retrieves a property without advancing.
        /// </summary>
        /// <param name="catId">Category the property is found in.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The requested property if found.</returns>
        /// <exception cref="System.IndexOutOfRangeException">The property could not be found.</exception>
        public PropertyBase Peek(string catId, string propertyName) => _props[getIndexByName(catId, propertyName)];

        /// <summary>
        /// Retrieves a property without advancing.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The requested property if found.</returns>
        /// <exception cref="System.IndexOutOfRangeException">The property could not be found.</exception>
        /// <remarks>
        /// The first instance of a property with this name in the set will be returned.
        /// </remarks>
        public PropertyBase Peek(string propertyName) => _props[getIndexByName(propertyName)];

        /// <summary>
        /// Retrieves a property without advancing.
        /// </summary>
        /// <param name="catId">Category the property is found in.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="result">Returns the requested property if found, otherwise returns null.</param>
        /// <returns>True if the peek attempt found a result, otherwise false.</returns>
        public bool TryPeek(string catId, string propertyName, out PropertyBase result)
        {
            // Peek(string, string) indexes with this result directly, so an unknown name there
            // reaches _props[-1] and throws, while this method returns false.
            int index = getIndexByName(catId, propertyName);

            bool found = (index >= 0);
            result = found ? _props[index] : null;
            return found;
        }

        /// <summary>
        /// Retrieves a property without advancing.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="result">Returns the requested property if found, otherwise returns null.</param>
        /// <returns>True if the peek attempt found a result, otherwise false.</returns>
        /// <remarks>
        /// The first instance of a property with this name in the set will be returned.
        /// </remarks>
        public bool TryPeek(string propertyName, out PropertyBase result)
        {
            int index = getIndexByName(propertyName);

            bool found = (index >= 0);
            result = found ? _props[index] : null;
            return found;
        }

        /// <summary>
        /// <para>
        /// Retrieves the next un-consumed property in the set.  The returned property will
        /// then be marked as consumed, and will never be returned by this method or any of the other
        /// consuming methods except after <see cref="Reset"/> has been used.
        /// </para>
        /// <para>
        /// If this method returns false, all properties have been consumed.
        /// </para>
        /// </summary>
        public bool ConsumeNext(out PropertyBase result)
        {
            // Skips entries already taken by name through Consume, so ConsumeNext never returns a
            // property twice.
            while (_position < _props.Length && _consumed[_position])
            {
                _position += 1;
            }

            if (_position < _props.Length)
            {
                result = _props[_position];
                _consumed[_position] = true;
            }
            else
            {
                result = null;
            }

            // A null entry inside _props also returns false here, even though later entries have
            // not been consumed yet.
            return result != null;
        }

        /// <summary>
        /// Retrieves a property and marks it as consumed.
        /// </summary>
        /// <param name="catId">Category the property is found in.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="result">Returns the requested property if found, otherwise returns null.</param>
        /// <returns>True if the peek attempt found a result, otherwise false.</returns>
        public bool Consume(string catId, string propertyName, out PropertyBase result)
        {
            int index = getIndexByName(catId, propertyName);
            // A property that has already been consumed gives false, just like one that cannot be
            // found. With duplicate names, only the first match is checked, so later duplicates
            // are never consumed by name.
            if (index >= 0 && !_consumed[index])
            {
                result = _props[index];
                _consumed[index] = true;
            }
            else
            {
                result = null;
            }

            return result != null;
        }

        /// <summary>
        /// Retrieves a property and marks it as consumed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="result">Returns the requested property if found, otherwise returns null.</param>
        /// <returns>True if the peek attempt found a result, otherwise false.</returns>
        /// <remarks>
        /// The first instance of a property with this name in the set will be returned.
        /// </remarks>
        public bool Consume(string propertyName, out PropertyBase result)
        {
            int index = getIndexByName(propertyName);
            if (index >= 0 && !_consumed[index])
            {
                result = _props[index];
                _consumed[index] = true;
            }
            else
            {
                result = null;
            }

            return result != null;
        }

        /// <summary>
        /// Resets the consumed flags on all properties in the set.
        /// All properties will become available again to the consuming methods.
        /// </summary>
        public void Reset()
        {
            // Only the flags and position are cleared; the property and preview arrays stay shared
            // with any clones.
            for (int n = 0; n < _consumed.Length; n++)
            {
                _consumed[n] = false;
            }

            _position = 0;
        }

        // finds the first index for the given name, or -1 when not found
        private int getIndexByName(string catId, string propertyName)
            => _props.FirstIndexOf(p => p.CatId.AreEqual(catId) && p.PropId.AreEqual(propertyName));

        // finds the first index for the given name, or -1 when not found
        private int getIndexByName(string propertyName)
            => _props.FirstIndexOf(p => p.PropId.AreEqual(propertyName));

        /// <summary>
        /// Make a shallow copy of this property set.
        /// </summary>
        public PropGridPropertySet GetClone()
        {
            // MemberwiseClone copies _position and shares _props. Only the mutable flag arrays are
            // copied below, so consuming on the clone leaves this instance untouched.
            PropGridPropertySet clone = (PropGridPropertySet) MemberwiseClone();
            clone._consumed = new bool[_consumed.Length];
            _consumed.CopyTo(clone._consumed, 0);

            if (_allowPreview != null)
            {
                clone._allowPreview = new bool[_allowPreview.Length];
                _allowPreview.CopyTo(clone._allowPreview, 0);
            }

            return clone;
        }
    }
}
