/*
 * Lets callers measure a window's contents for a given font, copy them as CSV text, and set a base
 * size and header height.
 */
namespace zenlezo
{
    public interface QuoteFormIf
    {
        System.Drawing.Size GetContentsSize(System.Drawing.Font font, System.Drawing.Graphics g = null);
        void CopyCSVText();
        void SetFontBaseSize(System.Drawing.Size baseSz, float headH);
    }
}
