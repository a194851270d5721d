/*
 * Bus message carrying one StatisticsCollector, set once and exposed read-only to handlers through
 * Collector.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class ShowLayoutStatisticDialogMessage : Message
    {
        public ShowLayoutStatisticDialogMessage(StatisticsCollector collector)
        {
            Collector = collector;
        }

        public StatisticsCollector Collector { get; private set; }
    }
}
