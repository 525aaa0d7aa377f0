using System;
using System.Runtime.InteropServices;

namespace zenlezo
{
    /// <summary>
    /// ネイティブメソッドクラス
    /// </summary>
    internal static class NativeMethods
    {
        //[リソース名・命令名]SendMessage
        //[概要]メッセージを送信します。
        //[ＤＬＬ名]user32.dll
        //[型]BOOL
        //[分類]ユーザーインターフェイス（ＵＩ）／メッセージ
        //[機能説明]
        //指定したウィンドウに、指定したメッセージを送ります。メッセージが送信されるとき、この関数は、メッセージが処理返されるまで、戻りません。
        //この関数は、ほとんどのメッセージを送信するのに使用できます。しかしながら、コントロールの特定のウィンドウ・メッセージを送るために、さまざまなプリプロセス・ディレクティブで、
        //各コントロールは固有なマクロを定義します。
        //[引数]
        //HWND hWnd          送信対象ウィンドウへのハンドル
        //WIND wMsg          送信するメッセージ
        //WPARAM wParam      追加メッセージ情報１
        //LPARAM lParam      追加メッセージ情報２
        //[戻り値]
        //メッセージ処理の結果。
        //認識できないメッセージまたは何らかのエラーが発生したときはゼロです。
        //[対応情報]Windows95以降 組み込みstdcall
        [DllImport("user32.dll")]
        internal static extern int SendMessage(IntPtr hWnd, Int32 wMsg, bool wParam, Int32 lParam);
    }
}
