/*
 * While Active, samples once per second the system-wide processor load from the "_Total" processor
 * counter and this process's share, computed from its TotalProcessorTime. Both values go to the
 * TimeDiagram and the label. Activating primes the counter and the time baseline, so the first
 * tick measures one interval. The counter is created on first activation and released in Dispose.
 */
namespace SoltaNor.WinApp.Views {
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Zeigt die Prozessorauslastung des Systems und dieses Prozesses im Sekundentakt als
    /// Zeitdiagramm, solange das Panel aktiv ist.
    /// </summary>
    internal class CPUUsagePanel : UserControl {
        private readonly TimeDiagram diagram = new TimeDiagram();
        private readonly Label lblUsage = new Label();
        private readonly Timer timer = new Timer { Interval = 1000 };
        private PerformanceCounter counter;
        /// <summary>
        /// Process time and wall time of the previous sample; each tick measures the difference to
        /// them and then replaces them.
        /// </summary>
        private TimeSpan lastProcessTime;
        private DateTime lastTime;

        public CPUUsagePanel() {
            diagram.Dock = DockStyle.Fill;
            diagram.InitSecondValue();
            lblUsage.Dock = DockStyle.Bottom;
            Controls.Add(diagram);
            Controls.Add(lblUsage);
            timer.Tick += timer_Tick;
        }

        /// <summary>
        /// Aktiv: die Auslastung wird gemessen und angezeigt; inaktiv: die Messung ruht.
        /// </summary>
        public bool Active {
            get { return timer.Enabled; }
            set {
                // Setting the current state again does nothing, so the baseline is not reset
                // mid-measurement.
                if (value == timer.Enabled) return;
                if (value) {
                    if (counter == null)
                        counter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                    // The first NextValue of a rate counter returns 0. Reading it here makes the
                    // first tick report the load since activation.
                    counter.NextValue();
                    lastProcessTime = Process.GetCurrentProcess().TotalProcessorTime;
                    lastTime = DateTime.Now;
                }
                timer.Enabled = value;
            }
        }

        private void timer_Tick(object sender, EventArgs e) {
            float total = counter.NextValue();
            TimeSpan processTime = Process.GetCurrentProcess().TotalProcessorTime;
            DateTime now = DateTime.Now;
            // Dividing by the core count brings the share into the same 0–100 range as the total.
            // For example, 250 ms of CPU over 1000 ms on 4 cores gives 6.25, shown as "6".
            float own = (float)((processTime - lastProcessTime).TotalMilliseconds
                / (now - lastTime).TotalMilliseconds / Environment.ProcessorCount * 100);
            lastProcessTime = processTime;
            lastTime = now;
            diagram.UpdateValue(total, own);
            lblUsage.Text = string.Format("System: {0:0} %   SoltaNor: {1:0} %", total, own);
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                timer.Dispose();
                if (counter != null) counter.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
