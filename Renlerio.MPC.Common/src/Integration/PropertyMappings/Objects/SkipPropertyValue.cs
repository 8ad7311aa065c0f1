namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    /* used by CSV import/export where a column header is labeled "!SKIP" in order to skip over that column entirely */
    public class SkipPropertyValue
    {
    }
}
