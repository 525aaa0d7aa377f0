/*
 * Relays notifications to any screens that added handlers to its public delegate fields. Each
 * Raise method hands its delegate and arguments to Fire, which calls every registered handler in
 * turn on the raising thread. A handler that touches controls therefore has to move to the UI
 * thread itself. An exception in one handler is logged, and the remaining handlers still run.
 */
using System;
using System.Collections.Generic;

namespace zenlezo
{
    /// <summary>
    /// イベント中継クラス（Program.mctrl）
    /// 受信スレッド（CommManage）や設定画面から各画面へ通知する。
    /// 画面は生成しない（Application.EnableVisualStyles より前に生成されるため）。
    /// </summary>
    public class MainCtrl
    {
        #region デリゲート
        public delegate void MsgEventRealTickHandler(object sender, MsgEventRealTickArgs e);
        /// <summary>
        /// Chart notifications reuse the real-tick argument type but keep a separate list of
        /// handlers.
        /// </summary>
        public delegate void MsgEventChartHandler(object sender, MsgEventRealTickArgs e);
        public delegate void MsgEventPastTickHandler(object sender, MsgEventPastTickArgs e);
        public delegate void MsgEventSnapshotHandler(object sender, MsgEventSnapshotArgs e);
        public delegate void MsgEventMyPortfolioHandler(object sender);
        public delegate void MsgEventLthdHandler(object sender, MsgEventLthdArgs e);
        public delegate void SetColorHandler(object sender, SetColorArgs e);
        public delegate void SetChartAlertHandler();
        public delegate void MsgEventInformationHandler(object sender, MsgEventInformationArgs e);
        public delegate void MsgEventNotificationHandler(object sender, MsgEventNotificationArgs e);
        public delegate void MsgEventDisconnectHandler();
        #endregion

        #region イベント（+= / -= で登録）
        /// <summary>
        /// These are plain delegate fields, not events: += and -= add and remove one handler, while
        /// a plain = replaces every handler already registered.
        /// </summary>
        public MsgEventRealTickHandler msgEventRealTickHandler;
        public MsgEventChartHandler msgEventChartHandler;
        public MsgEventPastTickHandler msgEventPastTickHandler;
        public MsgEventSnapshotHandler msgEventSnapshotHandler;
        public MsgEventMyPortfolioHandler msgEventMyPortfolioHandler;
        public MsgEventLthdHandler msgEventLthdHandler;
        public SetColorHandler setColorHandler;
        public SetChartAlertHandler setChartAlertHandler;
        public MsgEventInformationHandler msgEventInformationHandler;
        public MsgEventNotificationHandler msgEventNotificationHandler;
        public MsgEventDisconnectHandler msgEventDisconnectHandler;
        #endregion

        #region イベント引数
        /// <summary>リアル（ティック）</summary>
        public class MsgEventRealTickArgs : EventArgs
        {
            /// <summary>
            /// One args object reaches every handler of a raise, so a change one handler makes to
            /// this field is seen by the handlers after it.
            /// </summary>
            public DataStorage.QUOTE_DATA RealTick;
            public MsgEventRealTickArgs(DataStorage.QUOTE_DATA tick) { RealTick = tick; }
        }

        /// <summary>過去ティック（前営業日以前の訂正など）</summary>
        public class MsgEventPastTickArgs : EventArgs
        {
            public DataStorage.QUOTE_DATA PastTick;
            public MsgEventPastTickArgs(DataStorage.QUOTE_DATA tick) { PastTick = tick; }
        }

        /// <summary>スナップショット（要求1シンボル分、限月順＋合計）</summary>
        public class MsgEventSnapshotArgs : EventArgs
        {
            public List<DataStorage.QUOTE_DATA> Snapshot;
            public MsgEventSnapshotArgs(List<DataStorage.QUOTE_DATA> snapshot) { Snapshot = snapshot; }
        }

        /// <summary>ヘッドライン</summary>
        public class MsgEventLthdArgs : EventArgs
        {
            public DataStorage.LTHD_DATA Headline;
            public MsgEventLthdArgs(DataStorage.LTHD_DATA headline) { Headline = headline; }
        }

        /// <summary>サーバー通知（M001, E203 など）</summary>
        public class MsgEventNotificationArgs : EventArgs
        {
            public string NotificationCode;
            public string NotificationMessage;
            public MsgEventNotificationArgs(string code, string message) { NotificationCode = code; NotificationMessage = message; }
        }

        /// <summary>お知らせ</summary>
        public class MsgEventInformationArgs : EventArgs
        {
            public string refcd;
            public string ddate;
            public MsgEventInformationArgs(string refcd, string ddate) { this.refcd = refcd; this.ddate = ddate; }
        }

        /// <summary>色設定変更</summary>
        public class SetColorArgs : EventArgs
        {
        }
        #endregion

        #region イベント発行
        public void RaiseMsgEventRealTick(object sender, MsgEventRealTickArgs e) { Fire(msgEventRealTickHandler, sender, e); }
        public void RaiseMsgEventChart(object sender, MsgEventRealTickArgs e) { Fire(msgEventChartHandler, sender, e); }
        public void RaiseMsgEventPastTick(object sender, MsgEventPastTickArgs e) { Fire(msgEventPastTickHandler, sender, e); }
        public void RaiseMsgEventSnapshot(object sender, MsgEventSnapshotArgs e) { Fire(msgEventSnapshotHandler, sender, e); }
        /// <summary>
        /// Fire passes exactly the arguments given here, so their count must match the delegate's
        /// parameters. DynamicInvoke checks this only at run time, and a mismatch ends up in Fire's
        /// log.
        /// </summary>
        public void RaiseMsgEventMyPortfolio(object sender) { Fire(msgEventMyPortfolioHandler, sender); }
        public void RaiseMsgEventLthd(object sender, MsgEventLthdArgs e) { Fire(msgEventLthdHandler, sender, e); }
        /// <summary>
        /// SetColorArgs carries no data, so a new empty instance is made for each call.
        /// </summary>
        public void RaiseSetColor(object sender) { Fire(setColorHandler, sender, new SetColorArgs()); }
        /// <summary>
        /// No arguments are passed, matching the parameterless SetChartAlertHandler.
        /// </summary>
        public void RaiseSetChartAlert() { Fire(setChartAlertHandler); }
        public void RaiseMsgEventInformation(object sender, MsgEventInformationArgs e) { Fire(msgEventInformationHandler, sender, e); }
        public void RaiseMsgEventNotification(object sender, MsgEventNotificationArgs e) { Fire(msgEventNotificationHandler, sender, e); }
        public void RaiseMsgEventDisconnect() { Fire(msgEventDisconnectHandler); }

        /// <summary>
        /// 登録先を1つずつ呼ぶ。1つの画面の例外で他の画面への通知が止まらないようにする。
        /// </summary>
        private static void Fire(Delegate handler, params object[] args)
        {
            // The handler is null when nothing is registered or every handler has been removed
            // with -=.
            if (handler == null) { return; }
            // GetInvocationList returns a copy, so handlers added or removed by a handler during
            // this loop only take effect on the next raise.
            foreach (Delegate d in handler.GetInvocationList())
            {
                try
                {
                    // DynamicInvoke wraps an exception thrown by the handler in a
                    // TargetInvocationException, which is why the inner exception is logged below.
                    d.DynamicInvoke(args);
                }
                catch (Exception ex)
                {
                    // Falls back to the exception itself when there is no inner one, e.g. a
                    // parameter-count mismatch raised directly by DynamicInvoke.
                    Exception inner = ex.InnerException ?? ex;
                    // Logs the handler's method name with the message; the exception does not
                    // reach the raiser.
                    Log4e.err("イベント通知エラー", d.Method.Name, inner.Message);
                }
            }
        }
        #endregion
    }
}
