// Stand-in for New UI Widgets' tree graph: one component per node, laid out level by level; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace UIWidgets {
	public enum TreeGraphDirections { TopToBottom = 0, BottomToTop = 1, LeftToRight = 2, RightToLeft = 3, Up = BottomToTop }

	public class TreeGraphComponent<TItem> : MonoBehaviour {
		public TreeNode<TItem> Node;
		public TItem Item;

		public virtual void SetData(TreeNode<TItem> node) {
			Node = node;
			Item = node.Item;
		}

		protected virtual void GraphicsForegroundInit() {
		}

		public virtual void LocaleChanged() {
		}

		/// <summary>Called on every component once the whole graph is built.</summary>
		public virtual void NotifyComplete() {
		}
	}

	public class TreeGraphCustom<TItem, TComponent> : MonoBehaviour where TComponent : TreeGraphComponent<TItem> {
		public TComponent DefaultItem;
		public TreeGraphDirections Direction = TreeGraphDirections.TopToBottom;
		public Vector2 Spacing;

		// Built state, not copied into an instantiated graph.
		[System.NonSerialized] List<TComponent> components = new List<TComponent>();
		[System.NonSerialized] List<int> levels = new List<int>();
		[System.NonSerialized] ObservableList<TreeNode<TItem>> nodes;
		[System.NonSerialized] Vector2 size;

		/// <summary>Setting the nodes, or changing the list they are in, rebuilds the graph.</summary>
		public ObservableList<TreeNode<TItem>> Nodes {
			get {
				if (nodes == null) Nodes = new ObservableList<TreeNode<TItem>>(true, 0);
				return nodes;
			}
			set {
				if (nodes != null) nodes.OnChange -= Rebuild;
				nodes = value;
				if (nodes != null) nodes.OnChange += Rebuild;
				Rebuild();
			}
		}

		/// <summary>The extent of the last layout.</summary>
		public Vector2 Size => size;

		public TreeGraphCustom<TItem, TComponent> GetInstance() {
			return this;
		}

		public void Init() {
			if (DefaultItem != null) DefaultItem.gameObject.SetActive(false);
		}

		/// <summary>Lays the components out again: level by level, in node order.</summary>
		public void RunUpdate() {
			if (components == null) return;
			Vector2 itemSize = DefaultItem != null && DefaultItem.transform is RectTransform template ? template.sizeDelta : Vector2.zero;
			Vector2 step = new Vector2(itemSize.x + Spacing.x, itemSize.y + Spacing.y);
			List<int> perLevel = new List<int>();
			for (int i = 0; i < components.Count; i++) {
				int level = levels[i];
				while (perLevel.Count <= level) perLevel.Add(0);
				if (components[i] != null && components[i].transform is RectTransform rect) {
					float y = level * step.y;
					rect.anchoredPosition = new Vector2(perLevel[level] * step.x, Direction == TreeGraphDirections.BottomToTop ? y : -y);
				}
				perLevel[level]++;
			}
			int widest = 0;
			foreach (int count in perLevel) widest = Mathf.Max(widest, count);
			size = new Vector2(widest * step.x, perLevel.Count * step.y);
		}

		/// <summary>One component per expanded node; each is told once the whole graph is built.</summary>
		void Rebuild() {
			if (components == null) {
				components = new List<TComponent>();
				levels = new List<int>();
			}
			foreach (TComponent component in components) {
				if (component != null) Destroy(component.gameObject);
			}
			components.Clear();
			levels.Clear();
			if (DefaultItem != null && nodes != null) {
				foreach (TreeNode<TItem> node in nodes) AddNode(node, 0);
				foreach (TComponent component in components) component.NotifyComplete();
			}
			RunUpdate();
		}

		void AddNode(TreeNode<TItem> node, int level) {
			TComponent component = Instantiate(DefaultItem, transform);
			component.gameObject.SetActive(true);
			components.Add(component);
			levels.Add(level);
			component.SetData(node);
			if (node.IsExpanded && node.Nodes != null) {
				foreach (TreeNode<TItem> child in node.Nodes) AddNode(child, level + 1);
			}
		}
	}
}
