/*
 * Defines the serializable settings for print items: an abstract base holding a print type and
 * label, and three subclasses whose parameterless constructors fix the type and whose other
 * constructors copy a reference code and build a label from master records. The KnownType
 * attributes let a DataContract serializer read and write the subclasses through the base type.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace zenlezo
{
    [DataContract]
    [KnownType(typeof(SoubaSetting))]
    [KnownType(typeof(ChartSetting))]
    [KnownType(typeof(LiteralSetting))]
    public abstract class IPrintItemSetting
    {
        [DataMember]
        public PRINT_TYPE printType { get; set; }

        /// <summary>
        /// Returns the display name for printType from the static table in RegistPrintSetDlg.
        /// </summary>
        public string printTypeName()
        {
            string name = "";
            RegistPrintSetDlg.PrintTypeList.TryGetValue( printType, out name );
            return name;
        }

        [DataMember]
        public string printLabel { get; set; }
    }

    [DataContract]
    class SoubaSetting : IPrintItemSetting
    {
        [DataMember]
        public string refcd = "";

        public SoubaSetting()
        {
            this.printType = PRINT_TYPE.SOUBA;
        }

        /// <summary>
        /// Chaining to this() sets printType before the label and code are copied.
        /// </summary>
        public SoubaSetting( MasterStorage.MstRefcd refcd) : this()
        {
            this.printLabel = refcd.refname;
            this.refcd = refcd.refcd;
        }
    }

    [DataContract]
    class ChartSetting : IPrintItemSetting
    {
        [DataMember]
        public string refcd = "";
        [DataMember]
        public string dlvm = "";
        [DataMember]
        public string ashiType = "";

        public ChartSetting()
        {
            this.printType = PRINT_TYPE.CHART;
        }

        public ChartSetting( MasterStorage.MstRefcd mstRefcd, Master.KeyValue<string, string> dlvm, KeyValuePair<string, string> ashiType)
            : this()
        {
            // Default label is name plus ashi value; the branches below replace it.
            this.printLabel = string.Format("{0}  {1}", mstRefcd.refname, ashiType.Value);
            if ( dlvm.Value.Contains("つなぎ"))
            {
                this.printLabel = string.Format("{0}({1})  {2}", mstRefcd.refname, dlvm.Value, ashiType.Value);
            }
            else if ( dlvm.Value.Contains("番限") || dlvm.Value.Length == 6)
            {
                this.printLabel = string.Format("{0}({1}年{2}月限)  {3}", mstRefcd.refname, dlvm.Key.Substring(0,4), dlvm.Key.Substring(4, 2), ashiType.Value);
            }

            this.refcd = mstRefcd.refcd;
            // Keys, not display values, are stored for dlvm and ashiType.
            this.dlvm = dlvm.Key;
            this.ashiType = ashiType.Key;
        }
    }

    [DataContract]
    class LiteralSetting: IPrintItemSetting
    {
        [DataMember]
        public string refcd = "";

        public LiteralSetting()
        {
            this.printType = PRINT_TYPE.LITERAL;
        }

        public LiteralSetting(MasterStorage.MstLtrl item) : this()
        {
            this.printLabel = item.ltrlname;
            this.refcd = item.refcd;
        }
    }

}
