using System.ComponentModel;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// A name (Attribute) and its Value that a grid or list can bind to and edit.
    /// </summary>
    public class BindableNameValuePair : INotifyPropertyChanged
    {
        private string _attribute;
        private string _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Attribute
        {
            get { return _attribute; }
            set { _attribute = value; OnPropertyChanged(nameof(Attribute)); }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged(nameof(Value)); }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
