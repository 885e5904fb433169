using System;
using System.ComponentModel;
using System.Threading;
using LORVIVIO.Base.Logging;
using LORVIVIO.Rag.Core;
using LORVIVIO.Rag.Processor;
using LORVIVIO.Rag.Widgets;

namespace Example
{
    /// <summary>
    /// Connects to the game's bank pipe, shows the widgets the game creates and changes, and
    /// edits one value so that the change goes back to the game.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string pipeName = args.Length > 0 ? args[0] : "rag_bank";
            using (NamedPipe pipe = new NamedPipe(pipeName, 10000))
            {
                BankPacketProcessor processor = new BankPacketProcessor(pipe, new TextWriterLog(Console.Out));
                bool gameChangedSpeed = false;
                processor.WidgetAdded += (sender, widget) =>
                {
                    Console.WriteLine("Tool: widget added: {0} ('{1}')", widget.Path, widget.Guid);
                    ((INotifyPropertyChanged)widget).PropertyChanged += (changed, e) =>
                    {
                        Console.WriteLine("Tool: {0}.{1} is now {2}", widget.Path, e.PropertyName, changed.GetType().GetProperty(e.PropertyName).GetValue(changed));
                        gameChangedSpeed |= widget.Path == "Bank\\Speed";
                    };
                };

                DateTime deadline = DateTime.Now.AddSeconds(10);
                while (!gameChangedSpeed && pipe.IsConnected && DateTime.Now < deadline)
                {
                    processor.Update();
                    processor.Process();
                    Thread.Sleep(10);
                }
                WidgetSliderFloat speed = processor.GetWidgetByPath("Bank/Speed") as WidgetSliderFloat;
                if (!gameChangedSpeed || speed == null)
                {
                    Console.WriteLine("Tool: the game's change did not arrive.");
                    return 1;
                }

                Console.WriteLine("Tool: setting Bank\\Speed to 7.5");
                speed.Value = 7.5f;
                // The change is sent in the background: give it time to reach the pipe.
                Thread.Sleep(500);
            }
            return 0;
        }
    }
}
