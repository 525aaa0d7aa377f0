using System;
using System.Collections.Generic;

namespace zenlezo
{
    public class CommManage
    {
        public struct SYMBOLS
        {
            public string refcd;
            public string dlvm;
        }
        public bool m_connectFlag = false;
        public bool m_exitFlag = false;
        public string ConnCode = "";
        public string ConnError = "";
        public List<SYMBOLS> listNeedRequest = new List<SYMBOLS>();
        public CommManage(string mode) { }
        public bool SendText(string cmd, List<SYMBOLS> symbols) { return false; }
        public bool NeedForRequest(string cmd, List<SYMBOLS> symbols, ref int count) { return false; }
        public void Destruction() { }
    }
}
