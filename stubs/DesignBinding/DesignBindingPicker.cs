// Stand-in for the .NET Framework System.Design's design-time binding picker
// (System.Windows.Forms.Design.DesignBindingPicker and DesignBinding), missing from Mono: only the
// members the gauge designer reaches by reflection. The picker lists the data sources of the
// form being designed (data sets with their tables and columns, tables, binding sources) and
// reports the node picked as a DesignBinding.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;

namespace System.Windows.Forms.Design
{
	/// <summary>A data source and a member of it ("Table.Column"); a null source is "no binding".</summary>
	public class DesignBinding
	{
		private readonly object dataSource;
		private readonly string dataMember;

		public static readonly DesignBinding Null = new DesignBinding(null, null);

		public DesignBinding(object dataSource, string dataMember)
		{
			this.dataSource = dataSource;
			this.dataMember = dataMember ?? string.Empty;
		}

		public object DataSource { get { return dataSource; } }

		public string DataMember { get { return dataMember; } }

		/// <summary>The last part of the member: the column.</summary>
		public string DataField
		{
			get
			{
				int dot = dataMember.LastIndexOf('.');
				return dot < 0 ? dataMember : dataMember.Substring(dot + 1);
			}
		}

		public bool IsNull { get { return dataSource == null; } }

		public override bool Equals(object obj)
		{
			DesignBinding other = obj as DesignBinding;
			return other != null && other.dataSource == dataSource && string.Equals(other.dataMember, dataMember, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return (dataSource == null ? 0 : dataSource.GetHashCode()) ^ dataMember.ToLowerInvariant().GetHashCode();
		}
	}

	/// <summary>
	/// The tree of data sources to bind to. Picking a node ends the pick: the picker asks the
	/// editor service it was given to close the drop-down.
	/// </summary>
	public class DesignBindingPicker : UserControl
	{
		private readonly TreeView tree;
		private IWindowsFormsEditorService editorService;
		private DesignBinding selectedItem;
		private bool filling;

		public DesignBindingPicker()
		{
			tree = new TreeView();
			tree.Dock = DockStyle.Fill;
			tree.HideSelection = false;
			tree.AfterSelect += new TreeViewEventHandler(TreeAfterSelect);
			Controls.Add(tree);
			Size = new Size(230, 130);
		}

		public DesignBindingPicker(ITypeDescriptorContext context, bool multiple, bool selectList)
			: this()
		{
		}

		/// <summary>The binding picked, or null while none is.</summary>
		public DesignBinding SelectedItem
		{
			get { return selectedItem; }
		}

		/// <summary>Fills the tree from the context's container and waits for a pick.</summary>
		public void Start(ITypeDescriptorContext context, IWindowsFormsEditorService editorService, object rootDataSource, DesignBinding initialSelection)
		{
			this.editorService = editorService;
			selectedItem = null;
			Fill(context, initialSelection);
		}

		public void End()
		{
			editorService = null;
		}

		/// <summary>
		/// Fills the tree, shows the picker in the editor service's drop-down and returns the
		/// binding picked (null when none was).
		/// </summary>
		public DesignBinding Pick(ITypeDescriptorContext context, IServiceProvider provider, bool showDataSources, bool showDataMembers, bool selectListMembers, object rootDataSource, string rootDataMember, DesignBinding initialSelection)
		{
			editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			selectedItem = null;
			Fill(context, initialSelection);
			if (editorService != null)
				editorService.DropDownControl(this);
			return selectedItem;
		}

		private void Fill(ITypeDescriptorContext context, DesignBinding initialSelection)
		{
			filling = true;
			try
			{
				tree.Nodes.Clear();
				tree.Nodes.Add(new TreeNode("None") { Tag = DesignBinding.Null });
				IContainer container = context == null ? null : context.Container;
				if (container != null)
				{
					foreach (IComponent component in container.Components)
					{
						TreeNode node = SourceNode(component);
						if (node != null)
							tree.Nodes.Add(node);
					}
				}
				if (initialSelection != null)
					tree.SelectedNode = Find(tree.Nodes, initialSelection);
			}
			finally
			{
				filling = false;
			}
		}

		private static string NameOf(IComponent component)
		{
			return component.Site != null && !string.IsNullOrEmpty(component.Site.Name) ? component.Site.Name : component.GetType().Name;
		}

		private static TreeNode SourceNode(IComponent component)
		{
			DataSet set = component as DataSet;
			if (set != null)
			{
				TreeNode node = new TreeNode(NameOf(component)) { Tag = new DesignBinding(set, string.Empty) };
				foreach (DataTable table in set.Tables)
				{
					TreeNode tableNode = new TreeNode(table.TableName) { Tag = new DesignBinding(set, table.TableName) };
					foreach (DataColumn column in table.Columns)
						tableNode.Nodes.Add(new TreeNode(column.ColumnName) { Tag = new DesignBinding(set, table.TableName + "." + column.ColumnName) });
					node.Nodes.Add(tableNode);
				}
				return node;
			}
			DataTable single = component as DataTable;
			if (single != null)
			{
				TreeNode node = new TreeNode(NameOf(component)) { Tag = new DesignBinding(single, string.Empty) };
				foreach (DataColumn column in single.Columns)
					node.Nodes.Add(new TreeNode(column.ColumnName) { Tag = new DesignBinding(single, column.ColumnName) });
				return node;
			}
			if (component is BindingSource || component is IListSource || component is IList)
				return new TreeNode(NameOf(component)) { Tag = new DesignBinding(component, string.Empty) };
			return null;
		}

		private static TreeNode Find(TreeNodeCollection nodes, DesignBinding binding)
		{
			foreach (TreeNode node in nodes)
			{
				if (binding.Equals(node.Tag))
					return node;
				TreeNode inner = Find(node.Nodes, binding);
				if (inner != null)
					return inner;
			}
			return null;
		}

		private void TreeAfterSelect(object sender, TreeViewEventArgs e)
		{
			if (filling || e.Node == null)
				return;
			selectedItem = (DesignBinding)e.Node.Tag;
			if (editorService != null)
				editorService.CloseDropDown();
		}
	}
}
