/*
 * Public entry point that pairs a main form with a dependent form. It creates a server connection
 * for the main form and a client for the dependent form, then forwards form changes and disposal
 * to them.
 */
using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
    public class FakeActiveTitleRelation : IDisposable
    {
        private readonly FakeActiveTitleClient client;

        public FakeActiveTitleRelation(Form mainForm, Form dependentForm)
        {
            var serverConnection = new FakeActiveTitleServerConnection(mainForm);
            client = new FakeActiveTitleClient(serverConnection, dependentForm);
        }

        /// <summary>
        /// The connection is disposed first, which disconnects from the main form's server. Then
        /// the client detaches from the dependent form.
        /// </summary>
        public void Dispose()
        {
            client.ServerConnection.Dispose();
            client.Dispose();
        }

        public Form MainForm
        {
            get
            {
                return client.ServerConnection.Form;
            }
            set
            {
                client.ServerConnection.Form = value;
            }
        }

        public Form DependentForm
        {
            get
            {
                return client.Form;
            }
            set
            {
                client.Form = value;
            }
        }
    }
}
