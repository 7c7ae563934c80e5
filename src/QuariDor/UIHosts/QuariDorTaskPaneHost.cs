/*
 * Hosts a WPF element inside a WinForms UserControl so it can be shown in an Office task pane. An
 * ElementHost docked to fill the control holds the element. Content reads or swaps that hosted
 * element.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace QuariDor.UIHosts
{
    public class QuariDorTaskPaneHost : UserControl
    {
        private readonly ElementHost _elementHost;
        private System.ComponentModel.IContainer components = null;

        public QuariDorTaskPaneHost(UIElement wpfContent)
        {
            InitializeComponent();

            this._elementHost = new ElementHost
            {
                Dock = DockStyle.Fill,
                Child = wpfContent
            };

            Controls.Add(this._elementHost);
        }

        private void OnVisibilityChanged(object? sender, EventArgs e)
        {
        }
        public UIElement? Content
        {
            get => _elementHost.Child;
            set => _elementHost.Child = value;
        }
        /// <summary>
        /// Only the components container is disposed here. The ElementHost sits in Controls, which
        /// the base class handles.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
