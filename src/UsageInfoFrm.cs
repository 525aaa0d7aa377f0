/*
 * Collects usage and environment details into read-only labels and grids when the form is built,
 * and lets the user upload their log files. Service details and data services come from
 * Program.masterStorage, master update times from the local databases, and machine details from
 * the registry, WMI, drive and DNS queries. When one of these lookups fails, it is logged or its
 * label is left blank, and the form still opens. The upload button is throttled by a timestamp
 * kept under the "LogUpload" key in the executable's appSettings. That key is written only after
 * an upload succeeds.
 */
using zenlezo.Properties;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace zenlezo
{
    public partial class UsageInfoFrm : EpForm
    {
        public UsageInfoFrm()
        {
            // InitializeComponent has to run first, because the Set methods below write into the
            // labels and grids it creates.
            InitializeComponent();

            SetServiceinfo();
            SetMachineInfo();
            SetMasterInfo();
            SetDataService();
        }

        /// <summary>
        /// サービス情報セット
        /// </summary>
        private void SetServiceinfo()
        {
            // Shows the running assembly's ProductVersion with the release date from the resources
            // in parentheses.
            lblSrvVersion.Text = string.Format("{0} ({1})",
                FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion,       // ログイン情報結果より取得したものではなくてファイルのバージョン情報を取る
                Resources.ReleaseDate);
            lblSrvUserID.Text = Program.masterStorage.userid;
            lblSrvLoginTo.Text = Program.masterStorage.serverInfo.REALSV;
            lblSrvLoginDT.Text = Program.masterStorage.login_datetime.ToString("yyyy/MM/dd HH:mm:ss");

            var ts = DateTime.Now - Program.masterStorage.login_datetime;
            // Hours come from truncated TotalHours, so they can go past 24, while minutes and
            // seconds are components; 26h 5m 3s shows "26:05:03".
            lblSrvDuration.Text = string.Format("{0:00}:{1:00}:{2:00}", Math.Truncate(ts.TotalHours), ts.Minutes, ts.Seconds);
            // Adds the byte sizes of both database files, then divides by 1024 twice with integer
            // truncation; 3,500,000 bytes shows "3 MB". A file that cannot be read adds 0.
            lblSrvDBSize.Text = ((GetDbSize(LocalStorage.SelectDB.MASTER) + GetDbSize(LocalStorage.SelectDB.HISTORICAL)) / 1024 / 1024).ToString("#,##0") + " MB";
        }

        /// <summary>
        /// DBファイルのサイズを返す
        /// </summary>
        private long GetDbSize(LocalStorage.SelectDB db)
        {
            try
            {
                // FileInfo.Length throws when the file is missing, so the catch below turns that
                // into a size of 0 instead of an error.
                var file = new FileInfo(LocalStorage.GetDbPath(db));
                return file.Length;
            }
            catch (Exception ex)
            {
                Log4e.dbg("GetDbSize Exception=>", ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// マシン情報セット
        /// </summary>
        private void SetMachineInfo()
        {
            lblMacOSVer.Text = Environment.OSVersion.ToString();

            lblMacIEVer.Text = GetIEVersion();

            // GetIEVersion と同様、取得できない環境（キー・WMIなし）では空欄のまま
            try
            {
                // If the key is absent, OpenSubKey returns null and GetValue throws; the catch
                // leaves the CPU label empty.
                RegistryKey rKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", false);
                lblMacCPU.Text = (string)rKey.GetValue("ProcessorNameString");
                rKey.Close();
            }
            catch (Exception ex)
            {
                Log4e.dbg("CPU情報", ex.Message);
            }

            // Shows only the first fixed, ready drive in enumeration order, in whole GB;
            // 50,000,000,000 free bytes shows "46 GB".
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Fixed && drive.IsReady)
                {
                    lblMacHDD.Text = (drive.AvailableFreeSpace / 1024 / 1024 / 1024).ToString("#,##0") + " GB";
                    break;
                }
            }

            try
            {
                foreach (var obj in new ManagementClass("Win32_OperatingSystem").GetInstances())
                {
                    // TotalVisibleMemorySize is in kilobytes, so two divisions by 1024 give GB;
                    // 16,777,216 KB shows "16.0 GB". If there are several instances, the last one
                    // wins.
                    lblMacMEM.Text = (double.Parse(obj["TotalVisibleMemorySize"].ToString()) / 1024 / 1024).ToString("#,##0.0") + " GB";
                    lblMacOSVer2.Text = obj["Caption"].ToString();
                }
            }
            catch (Exception ex)
            {
                Log4e.dbg("OS情報", ex.Message);
            }

            // The loop does not break, so the last IPv4 address returned is the one shown; with no
            // IPv4 address the label stays empty.
            foreach (var ipaddress in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (ipaddress.AddressFamily == AddressFamily.InterNetwork) //IPv4のアドレスだけ取得
                {
                    lblMacIP.Text = ipaddress.ToString();
                }
            }
        }

        private string GetIEVersion()
        {
            try
            {
                using (var subkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
                {
                    // svcVersion is preferred and Version is the fallback; a missing key makes
                    // subkey null, which ends in the catch and returns an empty string.
                    return (string)(subkey.GetValue("svcVersion") ?? subkey.GetValue("Version"));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// マスタ情報セット
        /// </summary>
        private void SetMasterInfo()
        {
            // Each entry pairs a display name with the table name passed to GetLastUpdate. Entry i
            // is read together with arDB[i], so both arrays must keep the same length and order.
            List<string[]> tl = new List<string[]>() {
                new string[] { "銘柄マスタ", "mst_refcd"        },
                new string[] { "カレンダーマスタ", "mst_bcal"   },
                new string[] { "限月マスタ", "mst_dlvm"         },

                new string[] { "チャート日足", "qtcht"         },
                new string[] { "チャートTick", "tick"           },
                new string[] { "チャート1分足", "ttce01"        },
                new string[] { "チャート5分足", "ttce05"        },
                new string[] { "チャート15分足", "ttce15"       },
                new string[] { "チャート1時間足", "ttce60"       } ,
            };

            // マスタ情報は個別DBなので上記減らすなら下も対応のこと
            LocalStorage.SelectDB[] arDB = new LocalStorage.SelectDB[] {
                LocalStorage.SelectDB.MASTER,
                LocalStorage.SelectDB.MASTER,
                LocalStorage.SelectDB.MASTER,
                LocalStorage.SelectDB.HISTORICAL,
                LocalStorage.SelectDB.HISTORICAL,
                LocalStorage.SelectDB.HISTORICAL,
                LocalStorage.SelectDB.HISTORICAL,
                LocalStorage.SelectDB.HISTORICAL,
                LocalStorage.SelectDB.HISTORICAL
                } ;

            for (int i = 0; i < tl.Count; i++)
            {
                dgvMaster.Rows.Add();
                dgvMaster.Rows[i].Cells[0].Value = tl[i][0];

                // A result of "0" means no update is recorded, and the cell is set to null so it
                // shows blank. Any other value is converted to DateTime and shown in Column2's
                // yyyy/MM/dd HH:mm:ss format.
                string updt = LocalStorage.GetLastUpdate(LocalStorage.GetDbPath(arDB[i]), tl[i][1], "");
                if (updt == "0")
                {
                    dgvMaster.Rows[i].Cells[1].Value = null;
                }
                else
                {
                    dgvMaster.Rows[i].Cells[1].Value = Commons.StrToDateTime(updt);
                }
            }
        }

        /// <summary>
        /// データサービス情報セット
        /// </summary>
        private void SetDataService()
        {
            List<string[]> arDataSv = new List<string[]>();
            // If GetUserInv fails, the grid is left empty. Each returned row uses index 1 as the
            // service name and index 2 as the active flag.
            if (!Program.masterStorage.GetUserInv(ref arDataSv))
            {
                return;
            }

            for (int i = 0; i < arDataSv.Count; i++)
            {
                dgvDataService.Rows.Add();
                // Only exactly "t" counts as active; any other value shows a dash and the whole
                // row turns gray.
                if (arDataSv[i][2] == "t")
                {
                    dgvDataService.Rows[i].Cells[1].Value = "照会中";
                }
                else
                {
                    dgvDataService.Rows[i].Cells[1].Value = "－";
                    dgvDataService.Rows[i].DefaultCellStyle.ForeColor = System.Drawing.Color.Gray;
                }
                dgvDataService.Rows[i].Cells[0].Value = arDataSv[i][1];
            }

            // With rows 21 px high, 8 rows take 168 of the grid's 171 px. Only then is the second
            // column widened to 108, while the first column fills the rest.
            if (arDataSv.Count <= 8)
            {
                dgvDataService.Columns[1].Width = 108;
            }
        }

        /// <summary>
        /// ボタンクリック
        /// </summary>
        private void BtnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        //選択状態の色を変更しないように指定(選択状態無しが良いけど…)
        private void DgvDataService_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Makes the selected cell keep its row's text color, so gray rows stay gray; the
            // designer already sets the selection background to white.
            this.dgvDataService.Rows[e.RowIndex].DefaultCellStyle.SelectionForeColor
                = this.dgvDataService.Rows[e.RowIndex].DefaultCellStyle.ForeColor;
        }

        private void btnLogSend_Click(object sender, EventArgs e)
        {
            // The configuration is opened here so the new timestamp can be saved at the end, while
            // the throttle check reads the cached ConfigurationManager.AppSettings.
            var curConf = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (ConfigurationManager.AppSettings["LogUpload"] != null)
            {
                var lastUploadTime = DateTime.Parse(ConfigurationManager.AppSettings["LogUpload"].ToString());
                // Blocks the upload until LOGUPLOAD minutes have passed; with 30 minutes and a
                // last upload at 10:00, a click at 10:20 is refused until 10:30. The timestamp is
                // written with DateTime.Now.ToString() and read back with DateTime.Parse.
                TimeSpan ts = new TimeSpan(0, Program.masterStorage.serverInfo.LOGUPLOAD, 0);
                if (lastUploadTime + ts > DateTime.Now)
                {
                    MessageBox.Show(string.Format("LOGアップロードは、前回アップロード処理から{0}分経過後にしか実行出来ません。",Program.masterStorage.serverInfo.LOGUPLOAD),
                        "少々お待ち下さい", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            if (DialogResult.Yes != MessageBox.Show("対象のログファイルをアップロードします。よろしいですか？\n\n（回線状況によっては少々時間が掛かる場合があります）",
                    "アップロード確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                return;
            }

            System.Windows.Forms.Cursor prevCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // The log folder is relative to the current working directory, and the filter keeps
            // only files ending in _{userid}_log.txt.
            string logDir = string.Format("{0}\\logs", Directory.GetCurrentDirectory());
            string Filter = string.Format("*_{0}_log.txt", Program.masterStorage.userid);
            string works = string.Format("{0}\\upload", logDir);

            // The staging folder is recreated empty, so the zip holds only the copies made in this
            // run.
            if (Directory.Exists(works))
            {
                Directory.Delete(works, true);
            }
            Directory.CreateDirectory(works);

            foreach (string files in Directory.EnumerateFiles(logDir, Filter))
            {
                File.Copy(files, works + "\\" + Path.GetFileName(files), true);
            }

            string zipPath = logDir + "\\logupload.zip";
            // ZipFile.CreateFromDirectory throws if the target file already exists, so any
            // leftover zip is deleted first.
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }

            // With includeBaseDirectory false, the copied logs sit at the zip's root.
            ZipFile.CreateFromDirectory(works, zipPath, CompressionLevel.Optimal, false);

            HttpRequest req = new HttpRequest();
            string err = "";
            // On failure, the cursor is restored, the zip and staging folder are removed and the
            // error is shown. The timestamp is not updated, so an immediate retry is not
            // throttled.
            if(false == req.LogUpload(logDir + "\\logupload.zip",ref err))
            {
                System.Windows.Forms.Cursor.Current = prevCursor;
                File.Delete(zipPath);
                Directory.Delete(works, true);
                MessageBox.Show(err, "アップロード失敗", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            File.Delete(zipPath);
            Directory.Delete(works, true);

            System.Windows.Forms.Cursor.Current = prevCursor;


            // The timestamp is recorded only after a successful upload; the key is added on first
            // use and overwritten after that.
            if (curConf.AppSettings.Settings["LogUpload"] == null)
            {
                curConf.AppSettings.Settings.Add("LogUpload", DateTime.Now.ToString());
            }
            else
            {
                curConf.AppSettings.Settings["LogUpload"].Value = DateTime.Now.ToString();
            }

            curConf.Save(ConfigurationSaveMode.Modified);
            // Refreshing the section makes the next ConfigurationManager.AppSettings read in this
            // process see the timestamp just saved.
            ConfigurationManager.RefreshSection(curConf.AppSettings.SectionInformation.Name);

            MessageBox.Show("ログファイルのアップロードが完了しました。", "アップロード完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
