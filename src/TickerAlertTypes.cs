/*
 * Each alert kind has an explicit value: None 0, Upper 1, Lower 2.
 */
namespace zenlezo
{
    public enum TickerAlertTypes
    {
        None = 0, Upper = 1, Lower = 2
    }
}
