/*
 * Reconnects the MDI main window to the server and runs its status bar, chart limit, active form
 * lookup and tab shortcuts. ReconnectProc blocks input and starts a blinking message, then
 * snapshots every workspace tab. It closes the tabs and chart windows, clears cached data and
 * rebuilds the tabs from the snapshots. ConnectCheck awaits DisconnectProc when the connection
 * flag is false and calls ReconnectProc if the flag is true afterwards. StartMessage loops while
 * blnMessageDisp is set; FlushMessage clears that flag and waits on blnMessageing before showing
 * the final text.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace zenlezo
{
	public partial class mdiParent : Form
	{
		/// <summary>
		/// ReconnectProc
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="compmsg"></param>
		public void ReconnectProc(string msg = "", string compmsg = "", string colorname = null, bool mbdisp = false)
		{
			// Guards against a second run starting while one is in progress, which the DoEvents
			// calls below could allow.
			if (Reconnecting) return;
			Reconnecting = true;
			FormRestoreFlg = true;

			string message = "";
			string flhsmgs = "";
			if (msg == "")
				message = "サーバーとの再接続処理を行っています...";
			else
				message = msg;

			if (compmsg == "")
				flhsmgs = "再接続が完了しました";
			else
				flhsmgs = compmsg;

			// StartMessage is async void, so it returns at its first await and keeps blinking
			// while this method continues.
			obfrm.Block();
			this.StartMessage(message, colorname);

			int selinx = tabWorkSpace.SelectedIndex;
			// Assumes lstWorkSpaceInfo holds one entry per tab, in tab order.
			WINDOW_INFO wi = new WINDOW_INFO();
			for (int i = 0; i < tabWorkSpace.TabCount; i++)
				wi.wsi.Add(CollectWorkSpaceInfo(i, lstWorkSpaceInfo[i].filename));

			Program.masterStorage.DeleteStkData();

			// The count is captured first and index 0 is always closed, because each close shifts
			// the remaining tabs down; with 3 tabs, tab 0 is closed three times.
			int tabCnt = this.tabWorkSpace.TabPages.Count;
			for (int i = 0; i < tabCnt; i++)
				this.CloseWorkSpace(0, true, false);

			//表示中のチャートを閉じる
			for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
			{
				// The loop runs backward because closing a form removes it from OpenForms.
				if (Application.OpenForms[i].Name == "ViewChartFrm")
					((EpForm)Application.OpenForms[i]).Close();
			}

			// Cleared only after every tab and chart window is closed, so no open form is left
			// reading these caches.
			Program.dataStorage.dicQtcht.Clear();
			Program.dataStorage.dicChartDate.Clear();
			Program.dataStorage.dicQuote.Clear();
			Program.dataStorage.dicSnapshotList.Clear();
			Program.dataStorage.dicSnapshot.Clear();
			Program.dataStorage.dicLtrlHeader.Clear();
			Program.dataStorage.dicLtrlBody.Clear();
			Program.dataStorage.dicLtrlBodyEnable.Clear();

			foreach (WORK_SPACE_INFO wsinfo in wi.wsi)
			{
				// Tab titles are padded with one space on each side, and currWsNo advances once
				// per rebuilt tab.
				AddWorkSpace(" " + $"{wsinfo.wsname}" + " ", wsinfo);
				currWsNo++;
			}
			// Restores the selection saved before the tabs were closed.
			this.tabWorkSpace.SelectedIndex = selinx;

			int i2 = 0;
			foreach (WORK_SPACE_INFO wsinfo in wi.wsi)
			{
				// Forms are restored by tab index, in the same order AddWorkSpace created the
				// tabs.
				RestoreForm(i2++, wsinfo);
				Application.DoEvents();
			}

			// The handlers are called directly with null event arguments, so they must not
			// dereference e.
			tabWorkSpace_Selecting(tabWorkSpace, null);
			tabWorkSpace_SelectedIndexChanged(tabWorkSpace, null);
			FormRestoreFlg = false;

			// Only ticker forms are notified, and only after FormRestoreFlg is cleared.
			for (int i = 0; i < Application.OpenForms.Count; i++)
			{
				if (Application.OpenForms[i].Name == "TickerForm")
					((EpForm)Application.OpenForms[i]).ReconnectRequest();
			}

			FlushMessage(flhsmgs);
			Reconnecting = false;
			// ConnectCheck sets ReconnectComplete to true before calling this method, and it is
			// reset here.
			ReconnectComplete = false;
			obfrm.Unblock();
			if (mbdisp)
				MessageBox.Show(this, "再接続が完了しました。", "再接続完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		/// <summary>
		/// ConnectCheck
		/// </summary>
		/// <param name="formCreate"></param>
		/// <returns></returns>
		public bool ConnectCheck(bool formCreate = true)
		{
			if (!Program.commManage.m_connectFlag)
			{
				Task.Run(async () =>
				{
					await DisconnectProc(1, false);
				}).Wait();
				Task.Delay(250);

				if (!Program.commManage.m_connectFlag)
				{
					MessageBox.Show(this, "サーバーと接続されていない為この機能は動作しません。", "サーバー未接続",
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					ReconnectComplete = true;
					// With formCreate false, the flag is set but the workspaces are not rebuilt.
					if (formCreate) this.ReconnectProc("", "", null, false);
				}
			}
			// Returns true if the connection was already up or came up after DisconnectProc.
			return Program.commManage.m_connectFlag;
		}
		/// <summary>
		/// IsOpenChart
		/// </summary>
		/// <param name="msg"></param>
		/// <returns></returns>
		public bool IsOpenChart(bool msg = false)
		{
			// With CHARTMAX 10, opening is allowed while 9 charts are open, but refused at 10,
			// since 11 > 10.
			if ((this.ChartFormOpenCount + 1) > Program.masterStorage.serverInfo.CHARTMAX)
			{
				Log4e.inf("チャート表示最大数オーバー", "");
				if (msg) MessageBox.Show("チャート表示最大数をオーバーする為、\nこれ以上チャートを開く事は出来ません。",
							"チャート表示数MAX", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}
		/// <summary>
		/// StartMessage
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="colorname"></param>
		private async void StartMessage(string msg, string colorname = null)
		{
			Color tmpcolor = Color.FromName("Red");
			if (colorname != null) tmpcolor = Color.FromName(colorname);

			lblMessage.Visible = true;
			lblMessage.ForeColor = tmpcolor;
			blnMessageDisp = true;
			blnMessageing = true;

			// Each pass shows the text for 1 s and blanks it for 250 ms; the label is sized to the
			// text plus 30 px and right-aligned to the tab control.
			while (blnMessageDisp)
			{
				lblMessage.Text = msg;
				Graphics g = lblMessage.CreateGraphics();
				SizeF sz = g.MeasureString(msg, lblMessage.Font);
				g.Dispose();
				lblMessage.Width = (int)sz.Width + 30;
				lblMessage.Left = tabWorkSpace.Right - lblMessage.Width;
				Application.DoEvents();
				await Task.Delay(1000);
				lblMessage.Text = "";
				Application.DoEvents();
				await Task.Delay(250);
			}

			// Ends FlushMessage's busy wait.
			blnMessageing = false;
		}
		/// <summary>
		/// FlushMessage
		/// </summary>
		/// <param name="msg"></param>
		private async void FlushMessage(string msg)
		{
			// The loop checks its flag only at the top of a pass, so this wait can last up to
			// about 1.25 s.
			blnMessageDisp = false;
			while (blnMessageing) Application.DoEvents();
			lblMessage.Text = msg;
			Graphics g = lblMessage.CreateGraphics();
			SizeF sz = g.MeasureString(msg, lblMessage.Font);
			g.Dispose();
			lblMessage.Width = (int)sz.Width + 30;
			lblMessage.Left = tabWorkSpace.Right - lblMessage.Width;
			Application.DoEvents();
			// The final message stays for 3 s, then the label is hidden.
			await Task.Delay(3000);
			lblMessage.Text = "";
			lblMessage.Visible = false;
		}
		/// <summary>
		/// GetActiveFrm
		/// </summary>
		/// <returns></returns>
		public EpForm GetActiveFrm()
		{
			EpForm activeFrm = null;

			activeFrm = (EpForm)ActiveMdiChild;
			// The exact-type check ignores subclasses; for a header form that owns a form, the
			// first owned form is returned instead.
			if (activeFrm != null && activeFrm.GetType() == typeof(LiteralHeadFrm))
			{
				LiteralHeadFrm lhForm = (LiteralHeadFrm)activeFrm;
				if (lhForm.OwnedForms.Length > 0)
					activeFrm = (LiteralBodyFrm)lhForm.OwnedForms[0];
			}
			return activeFrm;
		}
		/// <summary>
		/// mdiParent_KeyDown
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mdiParent_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+PageUp selects the previous tab and wraps from first to last; Ctrl+PageDown
			// selects the next and wraps from last to first.
			if ((e.Modifiers & Keys.Control) == Keys.Control)
			{
				//ワークスペースを前面へ(ページアップ)
				if (e.KeyCode == Keys.Prior)
				{
					// Returning here leaves e.Handled unset.
					if (tabChanging) return;
					if (tabWorkSpace.SelectedIndex == 0)
					{
						this.tabWorkSpace.SelectedIndex = tabWorkSpace.TabCount - 1;
						this.tabWorkSpace.TabPages[tabWorkSpace.SelectedIndex].Select();
					}
					else if (tabWorkSpace.SelectedIndex > 0)
					{
						this.tabWorkSpace.TabPages[--tabWorkSpace.SelectedIndex].Select();
					}

					e.Handled = true;
				}
				//ワークスペースを背面へ(ページダウン)
				if (e.KeyCode == Keys.Next)
				{
					if (tabChanging) return;
					if (tabWorkSpace.TabCount - 1 == tabWorkSpace.SelectedIndex)
					{
						tabWorkSpace.SelectedIndex = 0;
						tabWorkSpace.TabPages[tabWorkSpace.SelectedIndex].Select();
					}
					else if (tabWorkSpace.TabCount - 1 > tabWorkSpace.SelectedIndex)
					{
						this.tabWorkSpace.TabPages[++tabWorkSpace.SelectedIndex].Select();
					}

					e.Handled = true;
				}
			}
			//ログビューアを開く
			if (e.Shift && e.Control && e.KeyCode == Keys.L)
			{
				// Only one log viewer is opened while logFrm is not null.
				if (logFrm == null)
				{
					logFrm = new LogViewForm(this);
					logFrm.Show();
				}
			}
		}
		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
