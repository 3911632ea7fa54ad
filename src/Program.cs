/*
 * Runs the game. It builds the main form, sets up graphics, shows the form and loads its data. It
 * then loops for as long as the form exists: each pass measures the milliseconds since the last
 * pass, updates and renders, and pumps window messages. Graphics are released after the loop ends.
 * TickDelta, DeltaTime and Random give the rest of the game the frame time and one shared random
 * source.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing.Text;

namespace JalraVan {
    [Flags]
    public enum ProblemTypeFlags : int {
        AdditionFlag        = (1 << 0),
        SubtractionFlag     = (1 << 1),
        MultiplicationFlag  = (1 << 2),
        DivisionFlag        = (1 << 3),
    }

    internal enum ProblemType : int {
        Addition,       // +
        Subtraction,    // -
        Multiplication, // *
        Division,       // /
    }

    static class Program {
        
        public static int m_tickDelta;
        public static Random m_random;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>

        [STAThread]
        static void Main() {
            JalraVan mainForm = new JalraVan();
            mainForm.InitializeGraphics();
            // Shown before the scores load: the list sorts only once it has a window.
            mainForm.Show();
            mainForm.InitializeData();

            int TicksCurrentTime = Environment.TickCount;
            int TicksTimer = 0;

            // Seeded from the tick count, so each run differs; Random returns null until this line
            // runs.
            m_random = new Random(TicksCurrentTime);

            while (mainForm.Created) {
                TicksTimer = Environment.TickCount;
                // TickCount wraps around, but int subtraction in the default unchecked context
                // still yields the right small delta across the wrap.
                m_tickDelta = TicksTimer - TicksCurrentTime;
                TicksCurrentTime = TicksTimer;

                mainForm.UpdateGame();
                mainForm.Render();

                // Without pumping messages the form would never respond or close, so Created would
                // stay true forever.
                Application.DoEvents();
            }
            mainForm.DisposeGraphics();
        }

        public static int TickDelta {
            get {
                return m_tickDelta;
            }
        }

        public static float DeltaTime {
            get {
                // Converts milliseconds to seconds, e.g. a delta of 16 gives 0.016.
                return m_tickDelta / 1000.0f;
            }
        }

        public static System.Random Random {
            get {
                return m_random;
            }
        }
    }
}
