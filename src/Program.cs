namespace RalreNor
{
    internal static class Program
    {
        public delegate void InvokeHandler();

        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Run the main form
            Application.Run(new formDiscover(Color.Silver, true));
        }
        /// <summary>
        /// Runs the handler on the control's UI thread. Any exception is swallowed, including one
        /// from a disposed control.
        /// </summary>
        public static void SafeInvoke(this Control control, InvokeHandler handler)
        {
            try
            {
                if (control.InvokeRequired)
                { control.Invoke(handler); }
                else { handler(); }
            }
            catch (Exception) { }
        }
    }
}
