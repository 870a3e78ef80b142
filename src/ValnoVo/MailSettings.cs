using System.Management.Automation;

namespace ValnoVo
{
    /// <summary>
    /// Describes a set of settings used when sending e-mail.
    /// </summary>
    public class MailSettings
    {
        private string server;
        private string from;

        /// <summary>
        /// Gets or sets the sender's e-mail address.
        /// </summary>
        public string From
        {
            get
            {
                return this.from;
            }
            set
            {
                this.from = value;
            }
        }

        /// <summary>
        /// Gets or sets the mail relay server name.
        /// </summary>
        public string Server
        {
            get
            {
                return this.server;
            }
            set
            {
                this.server = value;
            }
        }
    }
}
