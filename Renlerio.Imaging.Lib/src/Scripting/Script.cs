/*
 * Holds script source as an imaging property and caches its parsed form. Every change to Source
 * triggers Compile through the property-changed callback. Compile clears the cache, runs
 * OnCompile, scans and parses, and keeps the tokens and statements. GetCode compiles lazily if
 * nothing is cached yet, and subclasses reshape the source by overriding OnCompile.
 */
namespace Renlerio.Imaging.Lib.Scripting
{
    using Core.Serialization;
    using Core;
    using Renlerio.Imaging.Lib.Model;
    using Renlerio.Imaging.Script.Parsing;
    using global::System;
    using global::System.Collections.Generic;

    [ContentProperty("Source")]
    public partial class Script : ImagingObject
    {
        private IList<Renlerio.Imaging.Script.Parsing.Statement> _code;
        private IList<Renlerio.Imaging.Script.Parsing.Token> _tokens;

        public Script() : base()
        {
        }

        public Script(string source) : base()
        {
            Source = source;
        }

        public bool HasError { get; set; }

        /// <summary>
        /// Runs Compile only while no code is cached; after a blank source the code stays null, so
        /// each call compiles again.
        /// </summary>
        public void Precompile()
        {
            if (_code == null)
                Compile();
        }

        protected virtual string OnCompile(string source)
        {
            return source;
        }

        protected virtual void Compile()
        {
            // State is reset first, so a blank Source leaves tokens and code null with HasError
            // false.
            HasError = false;
            _tokens = null;
            _code = null;
            if (!string.IsNullOrWhiteSpace(Source))
            {
                var scanner = new Scanner(OnCompile(Source));
                var parser = new Parser(scanner.Tokens);
                _tokens = scanner.Tokens;
                _code = parser.Parse();

                // A non-blank source that parses to no statements is flagged as an error;
                // exceptions from scanning or parsing are not caught here.
                if (_code is null || _code.Count == 0)
                    HasError = true;
            }
        }

        public IList<Renlerio.Imaging.Script.Parsing.Statement> GetCode()
        {
            Precompile();
            return _code;
        }

        /// <summary>
        /// Null until a non-blank source has been compiled; unlike GetCode, reading this does not
        /// trigger compilation.
        /// </summary>
        public IList<Renlerio.Imaging.Script.Parsing.Token> Tokens => _tokens;

        #region Dependency Properties

        /// <summary>The DependencyProperty for the Source property.</summary>
        /// <remarks>Specifies the script source.</remarks>
        public static readonly Renlerio.Imaging.Lib.Core.ImagingProperty SourceProperty = Renlerio.Imaging.Lib.Core.ImagingProperty.Register("Source", typeof(string), typeof(Script), (string) default, new Renlerio.Imaging.Lib.Core.ImagingPropertyMetadata(ImagingPropertyMetadataFlags.SerializationScriptSupportDisabled, new Renlerio.Imaging.Lib.Core.PropertyChangedCallback(SourceProperty_PropertyChanged)));

        /// <summary>
        /// Gets or sets the Source property.
        /// </summary>
        /// <remarks>
        /// Specifies the script source.
        /// </remarks>
        public string Source
        {
            get
            {
                return (string) (this.GetValue(SourceProperty));
            }
            set
            {
                this.SetValue(SourceProperty, value);
            }
        }
        private static void SourceProperty_PropertyChanged(object sender, ImagingPropertyChangedEventArgs args)
        {
            // Recompile if the text changes
            ((Script)sender).Compile();
        }
        #endregion
    }
}
