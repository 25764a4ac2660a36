// Stand-in for New UI Widgets (UIWidgets): tree nodes and the list that holds them.
using System.Collections.Generic;

namespace UIWidgets {
	/// <summary>A list that tells its owner when items are added or it is cleared; between BeginUpdate and EndUpdate, once at the end.</summary>
	public class ObservableList<T> : List<T> {
		int updating;
		bool changed;

		public event System.Action OnChange;

		public ObservableList(bool observeItems, int capacity) : base(capacity) {
		}

		public new void Add(T item) {
			base.Add(item);
			Changed();
		}

		public new void Clear() {
			base.Clear();
			Changed();
		}

		public void BeginUpdate() {
			updating++;
		}

		public void EndUpdate() {
			if (updating > 0) updating--;
			if (updating == 0 && changed) Changed();
		}

		void Changed() {
			changed = updating > 0;
			if (!changed) OnChange?.Invoke();
		}
	}

	public class TreeViewItem {
		public string Name;

		public TreeViewItem(string name) {
			Name = name;
		}
	}

	public class TreeNode<TItem> {
		public TItem Item;
		public bool IsExpanded;
		public TreeNode<TItem> Parent;
		ObservableList<TreeNode<TItem>> nodes;

		public TreeNode(TItem item, ObservableList<TreeNode<TItem>> nodes = null, bool isExpanded = false) {
			Item = item;
			IsExpanded = isExpanded;
			Nodes = nodes;
		}

		/// <summary>Each child handed in gets this node as its Parent.</summary>
		public ObservableList<TreeNode<TItem>> Nodes {
			get { return nodes; }
			set {
				nodes = value;
				if (nodes == null) return;
				foreach (TreeNode<TItem> child in nodes) child.Parent = this;
			}
		}
	}
}
