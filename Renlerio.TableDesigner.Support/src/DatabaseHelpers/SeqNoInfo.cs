/*
 * Builds the extra SELECT columns and LEFT OUTER JOIN clauses that show related sequence numbers
 * beside a language table's rows. GetForLangTable chooses entries from the table's kind and base
 * table name. Each entry pairs a source expression and a column alias with the join it needs, and
 * SelectColumnExpression joins the first two into an aliased select item. Every expression and
 * join refers to the alias t2, so the query they are spliced into must give the language table's
 * base table that alias.
 */
using System.Collections.Generic;
using Renlerio.TableDesigner.Support.Model;

namespace Renlerio.TableDesigner.Support.DatabaseHelpers
{
    ///<summary>
    ///Contains helper information to make getting related sequence numbers for lang tables easier
    ///</summary>
    internal sealed class SeqNoInfo
    {
        public string SourceColumnExpression { get; private set; }
        /// <summary>
        /// Empty when the sequence column is read straight from t2 and no join is needed.
        /// </summary>
        public string FromTableJoin { get; private set; }
        public string ColumnAlias { get; private set; }

        /// <summary>
        /// Private, so entries are created only by GetForLangTable.
        /// </summary>
        private SeqNoInfo(string sourceColumnExpression, string columnAlias, string fromTableJoin)
        {
            SourceColumnExpression = sourceColumnExpression;
            ColumnAlias = columnAlias;
            FromTableJoin = fromTableJoin;
        }

        public string SelectColumnExpression
        {
            // For example, seqs.[SeqNo] with alias Ser Seq# gives seqs.[SeqNo] AS [Ser Seq#].
            get { return string.Format("{0} AS [{1}]", SourceColumnExpression, ColumnAlias); }
        }

        public static List<SeqNoInfo> GetForLangTable(ConfigLang langTable)
        {
            var seqInfos = new List<SeqNoInfo>();
            var asListLang = langTable as ConfigListLang;

            // List lang tables carry SeqNo on t2 itself, so they get one column and no join. Every
            // other lang table is matched by base table name below.
            if (null != asListLang)
            {
                seqInfos.Add(new SeqNoInfo("t2.[SeqNo]", "Seq#", ""));
            }
            else
            {
                var ln = langTable.BaseTableName;

                // Each test is independent, so one name can add several entries. CT_OptionProp
                // matches five, in order series, model, category, option and property. A name
                // matching none returns an empty list.
                if (ln == "CT_Model" || ln == "CT_OptionProp" || ln == "CT_Series" || ln == "CT_SeriesCat")
                    seqInfos.Add(new SeqNoInfo("seqs.[SeqNo]", "Ser Seq#", "LEFT OUTER JOIN CT_Series seqs ON seqs.[SeriesID] = t2.SeriesID"));
                // The series and model joins key on series and model IDs alone, while every join
                // below also matches PublishSetID.
                if (ln == "CT_Model" || ln == "CT_OptionProp")
                    seqInfos.Add(new SeqNoInfo("seqm.[SeqNo]", "Mod Seq#", "LEFT OUTER JOIN CT_Model seqm ON seqm.[SeriesID] = t2.[SeriesID] AND seqm.[ModelID] = t2.[ModelID]"));
                if (ln == "CT_Category" || ln == "CT_Option" || ln == "CT_OptionProp" || ln == "CT_SeriesCat")
                    seqInfos.Add(new SeqNoInfo("seqc.[CatSeqNo]", "Cat Seq#", "LEFT OUTER JOIN CT_Category seqc ON seqc.[PublishSetID] = t2.[PublishSetID] AND seqc.[CatID] = t2.[CatID]"));
                if (ln == "CT_Option" || ln == "CT_OptionProp")
                    seqInfos.Add(new SeqNoInfo("seqo.[OptSeqNo]", "Opt Seq#", "LEFT OUTER JOIN CT_Option seqo ON seqo.[PublishSetID] = t2.[PublishSetID] AND seqo.[OptionID] = t2.[OptionID]"));
                if (ln == "CT_OptionProp" || ln == "CT_Property")
                    seqInfos.Add(new SeqNoInfo("seqp.[PropSeqNo]", "Prop Seq#", "LEFT OUTER JOIN CT_Property seqp ON seqp.[PublishSetID] = t2.[PublishSetID] AND seqp.[PropID] = t2.[PropID]"));
                if (ln == "CT_Page")
                    seqInfos.Add(new SeqNoInfo("seqsb.[SeqNo]", "Page Seq#", "LEFT OUTER JOIN CT_Page seqsb ON seqsb.[PublishSetID] = t2.[PublishSetID] AND seqsb.[PageID] = t2.[PageID]"));
                if (ln == "CT_SubCategory")
                    seqInfos.Add(new SeqNoInfo("seqcb.[SubSeqNo]", "SubCat Seq#", "LEFT OUTER JOIN CT_SubCategory seqcb ON seqcb.[PublishSetID] = t2.[PublishSetID] AND seqcb.[SubCatID] = t2.[SubCatID]"));
                // Reuses the alias seqsb from the CT_Page case. Only one of the two can match a
                // given name, so the alias never appears twice in one query.
                if (ln == "CT_SubSeries")
                    seqInfos.Add(new SeqNoInfo("seqsb.[SeqNo]", "SubSer Seq#", "LEFT OUTER JOIN CT_SubSeries seqsb ON seqsb.[PublishSetID] = t2.[PublishSetID] AND seqsb.[SubSeriesID] = t2.[SubSeriesID]"));
                if (ln == "CT_SuperCategory")
                    seqInfos.Add(new SeqNoInfo("seqcp.[SupSeqNo]", "SupCat Seq#", "LEFT OUTER JOIN CT_SuperCategory seqcp ON seqcp.[PublishSetID] = t2.[PublishSetID] AND seqcp.[SuperCatID] = t2.[SuperCatID]"));
                if (ln == "CT_SuperSeries")
                    seqInfos.Add(new SeqNoInfo("seqsp.[SeqNo]", "SupSer Seq#", "LEFT OUTER JOIN CT_SuperSeries seqsp ON seqsp.[PublishSetID] = t2.[PublishSetID] AND seqsp.[SuperSeriesID] = t2.[SuperSeriesID]"));
            }

            return seqInfos;
        }
    }
}
