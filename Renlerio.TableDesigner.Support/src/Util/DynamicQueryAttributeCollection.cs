/*
 * Keeps an ordered list of query attribute entries, where several entries may share a name, and
 * re-raises every entry's property changes through one collection-level event. Callers mark
 * entries as flagged (FlagAll, FlagExcept, Merge) and then call RemoveUnusedFlagged, which drops
 * flagged entries that have neither alias nor target; flagged entries that have one are kept and
 * still returned by EnumAttribs. Entries are found by name or by a generated id: the setters that
 * use First throw when nothing matches, while those that use FirstOrDefault do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Util {
  public class DynamicQueryAttributeCollection {
    private readonly List<AttribInstance> _items = new List<AttribInstance>();
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Passes the entry itself as sender, so listeners can tell which entry changed.
    /// </summary>
    private void Attribute_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      if ( PropertyChanged != null ) {
        PropertyChanged(sender, e);
      }
    }

    /// <summary>
    /// Marks all attributes in the collection as flagged. Flagged attributes will be 
    /// removed if they're not used in another dynamic column.
    /// </summary>
    public void FlagAll() {
      foreach ( var s in _items ) {
        s.Flagged = true;
      }
    }

    /// <summary>
    /// Marks attributes as "flagged" if the attribute name is NOT contained in 
    /// the provided names.
    /// </summary>
    public void FlagExcept(IEnumerable<string> items) {
      // Except also removes duplicate names, so a name is flagged on every entry that carries it
      // as long as the name is missing from items.
      var nonMatches = _items.Select(i => i.Name).Except(items);
      foreach ( var s in _items.Where(i => nonMatches.Contains(i.Name)) ) {
        s.Flagged = true;
      }
    }

    public void UnflagAll() {
      foreach ( var s in _items ) {
        s.Flagged = false;
      }
    }

    /// <summary>
    /// Removes flagged attributes that have no alias and no target
    /// </summary>
    public void RemoveUnusedFlagged() {
      // This query is lazy, so the unsubscribe loop must run before RemoveAll; in the reverse
      // order it would match nothing and the handlers would stay attached.
      var toRemove = _items.Where(p => p.Flagged && string.IsNullOrEmpty(p.Alias) && p.Target == null);
      foreach ( var i in toRemove ) {
        i.PropertyChanged -= Attribute_PropertyChanged;
      }
      _items.RemoveAll(p => p.Flagged && string.IsNullOrEmpty(p.Alias) && p.Target == null);
    }

    public void RemoveAt(int index) {
      _items.RemoveAt(index);
    }

    public void Clear() {
      _items.Clear();
    }

    public int TotalCount {
      get { return _items.Count; }
    }

    public int Count {
      // Counts only unflagged entries, so it can be smaller than the number EnumAttribs() returns,
      // because that also includes flagged entries kept for an alias or target.
      get { return _items.Count(p => !p.Flagged); }
    }

    /// <summary>
    /// Keeps entries of the same name next to each other. For names [A, B, A, C], name A gives
    /// index 3 (after the last A), and an unknown name gives 4, which appends.
    /// </summary>
    private int getInsertIndex(string name) {
      var insertIndex = _items.FindLastIndex(x => x.Name == name);
      if ( insertIndex == -1 ) {
        insertIndex = _items.Count;
      } else {
        insertIndex++;
      }
      return insertIndex;
    }

    public bool Contains(string name) {
      return _items.Any(x => x.Name == name);
    }

    public AttribInstance Add(string name, string id = null) {
      var insertIndex = getInsertIndex(name);

      var newAttrib = new AttribInstance(name, false, false, null);
      if ( ! string.IsNullOrEmpty(id) ) {
        newAttrib.Id = id;
      }

      newAttrib.PropertyChanged += Attribute_PropertyChanged;

      _items.Insert(insertIndex, newAttrib);
      return newAttrib;
    }

    /// <summary>
    /// Rebuilds the order around the given names. Existing entries keep their ids and settings and
    /// are unflagged, and unknown names get new entries. All other entries are moved to the end,
    /// flagged, then pruned. Example: [A, B] merged with [C, A] becomes [C, A, B], and then [C, A]
    /// if B has no alias or target.
    /// </summary>
    public void Merge(IEnumerable<string> attribsToMerge) {
      var items = new List<AttribInstance>();
      foreach ( var attribName in attribsToMerge ) {
        var existing = _items.Where(p => p.Name == attribName).ToList();
        if ( existing.Count > 0 ) {
          foreach ( var e in existing ) {
            e.Flagged = false;
            items.Add(e);
          }
        } else {
          var newAttrib = new AttribInstance(attribName, false, false, null);
          newAttrib.PropertyChanged += Attribute_PropertyChanged;
          items.Add(newAttrib);
        }
      }

      // AttribInstance does not override Equals, so this compares references and picks out exactly
      // the entries not reused above.
      var flagged = _items.Except(items).ToList();
      flagged.ForEach(a => a.Flagged = true);

      items.AddRange(flagged);

      _items.Clear();
      _items.AddRange(items);
      RemoveUnusedFlagged();
    }

    public void SetAliasFromName(string name, string alias) {
      // Only the first entry with this name is changed, and First throws InvalidOperationException
      // when there is none.
      _items.First(p => p.Name == name).Alias = alias;
    }

    public void SetAlias(string id, string alias) {
      _items.First(p => p.Id == id).Alias = alias;
    }

    public void SetSourceAttribute(string id, SourceAttribute sourceAttribute) {
      _items.First(p => p.Id == id).SourceAttribute = sourceAttribute;
    }

    public void SetTargetFromName(string name, FormulaTokenBase target) {
      _items.First(p => p.Name == name).Target = target;
    }

    public void SetTarget(string id, FormulaTokenBase target) {
      var attrib = _items.FirstOrDefault(p => p.Id == id);
      if ( attrib != null ) {
        attrib.Target = target;
      }
    }

    public void SetIsVisual(string id, bool isVisual) {
      var attrib = _items.FirstOrDefault(p => p.Id == id);
      if ( attrib != null ) {
        attrib.IsVisualColumn = isVisual;
      }
    }

    public void SetIsHidden(string id, bool isHidden) {
      var attrib = _items.FirstOrDefault(p => p.Id == id);
      if ( attrib != null ) {
        attrib.IsHidden = isHidden;
      }
    }

    public void SetWidth(string id, float? width) {
      var attrib = _items.FirstOrDefault(p => p.Id == id);
      if ( attrib != null ) {
        attrib.Width = width;
      }
    }

    /// <summary>
    /// The filtered result is a new list, but with includeFlagged the live internal list is
    /// returned, so callers must not keep it across changes.
    /// </summary>
    public IEnumerable<AttribInstance> EnumAttribs(bool includeFlagged = false) {
      if ( _items.Count == 0 ) {
        return new List<AttribInstance>(0);
      }
      if ( includeFlagged == false ) {
        // These are the entries RemoveUnusedFlagged would keep: unflagged, or flagged but still
        // holding an alias or target.
        return _items.Where(item => ! item.Flagged || !string.IsNullOrEmpty(item.Alias) || item.Target != null).ToList();
      }
      return _items;
    }

    public bool IsPrimary(AttribInstance attrib) {
      var firstIndex = _items.FirstIndexOf(x => x.Name == attrib.Name);
      // True only for the earliest entry with this name.
      return firstIndex == _items.IndexOf(attrib);
    }

    public class AttribInstance : INotifyPropertyChanged {
      private string _id;
      private readonly string _name;
      private string _alias;
      private SourceAttribute _sourceAttribute;
      private FormulaTokenBase _target;
      private bool _isVisualColumn;
      private bool _isHidden;
      private float? _width;
      /// <summary>
      /// A plain field, so changing it raises no PropertyChanged.
      /// </summary>
      public bool Flagged;

      public event PropertyChangedEventHandler PropertyChanged;

      internal AttribInstance(string name, bool isVisual, bool isHidden, float? width) {
        // Base64 of a new random GUID with '/', '+' and '=' removed, which leaves only letters and
        // digits: 24 characters minus the two '=' padding characters gives at most 22.
        _id = Regex.Replace(Convert.ToBase64String(Guid.NewGuid().ToByteArray()), "[/+=]", "");
        _name = name;
        _isVisualColumn = isVisual;
        _isHidden = isHidden;
        _width = width;
      }

      public string Id {
        get { return _id; }
        // Internal so that Add can replace the generated id with one the caller gives.
        internal set { _id = value; }
      }

      public string Name {
        get { return _name; }
      }

      public SourceAttribute SourceAttribute {
        get { return _sourceAttribute; }
        set {
          _sourceAttribute = value;
          PropChanged("SourceAttribute");
        }
      }
      
      public string Alias {
        get { return _alias; }
        set {
          _alias = value;
          PropChanged("Alias");
        }
      }

      public FormulaTokenBase Target {
        get { return _target; }
        set {
          _target = value;
          PropChanged("Target");
        }
      }

      public bool IsVisualColumn {
        get { return _isVisualColumn; }
        set {
          _isVisualColumn = value;
          PropChanged("IsVisualColumn");
        }
      }

      public bool IsHidden {
        get { return _isHidden; }
        set {
          _isHidden = value;
          PropChanged("IsHidden");
        }
      }
      
      public float? Width {
        get { return _width; }
        set {
          _width = value;
          PropChanged("Width");
        }
      }

      /// <summary>
      /// Each setter passes its property name explicitly, so CallerMemberName only matters if it is
      /// called with no argument.
      /// </summary>
      protected void PropChanged([CallerMemberName] string propertyName = null) {
        if ( PropertyChanged != null ) {
          PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
      }
    }
  }
}
