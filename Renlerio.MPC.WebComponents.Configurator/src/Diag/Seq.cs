/*
 * Holds integer constants grouped under Seq and its nested Attr class, each group counting up from
 * 0 in steps of ten.
 */
namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
    /// <summary>
    /// The top-level values run from 0 to 70 in declaration order, with no two constants sharing a
    /// value.
    /// </summary>
    internal static class Seq
    {
        public const int ObjectType         =   0;
        public const int Parent             =  10;
        public const int Defn               =  20;
        public const int Attributes         =  30;
        public const int Properties         =  40;
        public const int InPremise          =  50;
        public const int InConclusion       =  60;
        public const int Conclusions        =  70;

        /// <summary>
        /// Attr's values run from 0 to 320 and overlap the outer range, so a number alone doesn't
        /// show which group it came from. Code refers to these as Seq.Attr.Name.
        /// </summary>
        internal static class Attr
        {
            public const int Id             =   0;
            public const int ClientId       =  10;
            public const int Desc           =  20;
            public const int State          =  30;
            public const int DeferBehavior  =  40;
            public const int Premise        =  50;
            public const int SeqNo          =  60;
            public const int RecordId       =  70;
            public const int LongDesc       =  80;
            public const int Value          =  90;
            /// <summary>
            /// FormattedValue at 100 is where the three-digit values begin. All values remain
            /// multiples of ten.
            /// </summary>
            public const int FormattedValue = 100;
            public const int DataType       = 110;
            public const int Source         = 120;
            public const int Tab            = 130;
            public const int SuperCat       = 140;
            public const int SubCat         = 150;
            public const int SelMode        = 160;
            public const int SelCount       = 170;
            public const int InstanceId     = 180;
            public const int DisplayState   = 190;
            public const int RuntimeType    = 200;
            public const int IsStandard     = 210;
            public const int IsConfigurable = 220;
            public const int IsExcluded     = 230;
            public const int IsError        = 240;
            public const int IsMetaCategory = 250;
            public const int IsInRule       = 260;
            public const int IsRequired     = 270;
            public const int IsHidden       = 280;
            public const int IsEditable     = 290;
            public const int IsOverridable  = 300;
            public const int IsNullable     = 310;
            /// <summary>
            /// IsStatic is the highest value at 320, so an entry added after it would follow at 330
            /// to keep the ten-step pattern.
            /// </summary>
            public const int IsStatic       = 320;
        }
    }
}
