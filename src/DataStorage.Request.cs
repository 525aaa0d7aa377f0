using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace zenlezo
{
    public partial class DataStorage
    {
        public Task<string> requestQuote(string disptyp, string refcd, string tdate, string dlvm = "") { return Task.FromResult(""); }
        public bool requestChartMinMaxDate(string refcd, string dlvm, string chttyp) { return false; }
        public bool requestQtcht(string refcd, string dlvm, string chttyp) { return false; }
        public bool requestLthd(string key, string where, string ddate, string maxcount, string kind) { return false; }
        public bool requestLtct(ref string refcd, ref string ddate, string where, string kind, string direction, string key) { return false; }
        public bool requestForexInfo() { return false; }
        public bool requestSnapshotList(string code) { return false; }
        public bool CheckInformation(ref StringBuilder sb) { return false; }
        public bool DownloadWorkspace() { return false; }
        public bool UploadWorkspace(string seqno, string wsname, mdiParent.WORK_SPACE_INFO wsi) { return false; }
        public bool DeleteServerWorkspace(string seqno) { return false; }
    }
}
