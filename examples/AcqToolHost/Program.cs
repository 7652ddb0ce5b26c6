using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using BrileLinAcqTool;
using Cognex.VisionPro;

namespace AcqToolHost
{
    /// <summary>
    /// Does the part of the VisionPro host that the tool needs, and no more: loads or makes the tool,
    /// shows its edit control and saves the tool to the file given on closing.
    /// Usage: AcqToolHost.exe [tool file]
    /// </summary>
    static class Program
    {
        public static Control CreateEditor(object tool)
        {
            var editor = (Control)TypeDescriptor.GetEditor(tool, typeof(Control));
            editor.GetType().GetProperty("Subject").SetValue(editor, tool, null);
            return editor;
        }

        [STAThread]
        static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : null;
            var tool = file != null && File.Exists(file) ? (BrileLinAcq)CogSerializer.LoadObjectFromFile(file) : new BrileLinAcq();
            Application.EnableVisualStyles();
            var form = new Form { Text = "BrileLinAcq", ClientSize = new System.Drawing.Size(960, 600) };
            Control editor = CreateEditor(tool);
            editor.Dock = DockStyle.Fill;
            form.Controls.Add(editor);
            Application.Run(form);
            if (file != null)
                CogSerializer.SaveObjectToFile(tool, file);
            tool.Dispose();
        }
    }
}
