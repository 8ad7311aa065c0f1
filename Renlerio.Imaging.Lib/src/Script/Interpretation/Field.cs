namespace Renlerio.Imaging.Script.Interpretation
{
    /// <summary>
    /// A field declared in a class body, with the value every new instance starts with.
    /// </summary>
    public sealed class Field
    {
        public Field(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
