/*
 * Holds a modal message box's settings in plain fields behind properties, which callers fill in
 * before showing it. The parameterless ShowDialog passes a null owner to the other overload and
 * returns that overload's int result. Disposing releases the two custom icons and m_config in a
 * chained order, so each release is still attempted if an earlier one throws.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo
{
	public partial class TaskDialog : IDisposable
	{
		/// <summary>
		/// Released last in Dispose, after both custom icons.
		/// </summary>
		private readonly TaskDialogConfiguration m_config;

		private string m_title;
		private Icon m_customMainIcon;
		private TaskDialogIcon m_mainIcon;
		private string m_mainInstruction;
		private string m_content;

		/// <summary>
		/// Both button lists are readonly and exposed only through getters, so callers add to or
		/// clear these same instances rather than replacing them.
		/// </summary>
		private readonly List<TaskDialogButton> m_customButtons;
		private readonly List<TaskDialogButton> m_radioButtons;
		private int m_defaultButtonId;

		private string m_verificationText;
		private string m_expandedInformation;
		private string m_expandedControlText;
		private string m_collapsedControlText;

		private Icon m_customFooterIcon;
		private TaskDialogIcon m_footerIcon;
		private string m_footer;

		private IntPtr m_handle;

		#region Properties
		public string Title
		{
			get { return m_title; }
			set { m_title = value; }
		}

		public Icon CustomMainIcon
		{
			get { return m_customMainIcon; }
			set { m_customMainIcon = value; }
		}

		public TaskDialogIcon MainIcon
		{
			get { return m_mainIcon; }
			set { m_mainIcon = value; }
		}

		public string MainInstruction
		{
			get { return m_mainInstruction; }
			set { m_mainInstruction = value; }
		}

		public string Content
		{
			get { return m_content; }
			set { m_content = value; }
		}

		public List<TaskDialogButton> CustomButtons
		{
			get { return m_customButtons; }
		}

		public List<TaskDialogButton> RadioButtons
		{
			get { return m_radioButtons; }
		}

		public string VerificationText
		{
			get { return m_verificationText; }
			set { m_verificationText = value; }
		}

		public string ExpandedInformation
		{
			get { return m_expandedInformation; }
			set { m_expandedInformation = value; }
		}

		public string ExpandedControlText
		{
			get { return m_expandedControlText; }
			set { m_expandedControlText = value; }
		}

		public string CollapsedControlText
		{
			get { return m_collapsedControlText; }
			set { m_collapsedControlText = value; }
		}

		public Icon CustomFooterIcon
		{
			get { return m_customFooterIcon; }
			set { m_customFooterIcon = value; }
		}

		public TaskDialogIcon FooterIcon
		{
			get { return m_footerIcon; }
			set { m_footerIcon = value; }
		}

		public string Footer
		{
			get { return m_footer; }
			set { m_footer = value; }
		}

		public IntPtr Handle
		{
			get { return m_handle; }
		}
		#endregion

		#region Methods
		public int ShowDialog()
		{
			return ShowDialog(null);
		}
		#endregion

		#region Destructor
		/// <summary>
		/// With disposing false nothing is released, so only the explicit Dispose path frees the
		/// icons and m_config.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The nested try/finally blocks make the main icon and m_config releases run even
				// if disposing the footer icon throws; an exception from an earlier step still
				// propagates once the later releases finish.
				try
				{
					if (m_customFooterIcon != null)
						m_customFooterIcon.Dispose();
				}
				finally
				{
					try
					{
						if (m_customMainIcon != null)
							m_customMainIcon.Dispose();
					}
					finally
					{
						if (m_config != null)
							m_config.Dispose();
					}
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Tells the runtime not to finalize this object, since its resources were just
			// released.
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
