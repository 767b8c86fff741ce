// Stand-in for the Tacticsoft table view: asks its data source for the number of cells, their sizes and the cells, and reuses cells by identifier.
using System.Collections.Generic;
using UnityEngine;

namespace Tacticsoft
{
    public interface ITableViewDataSource
    {
        int GetNumberOfCellsForTableView(TableViewBase tableView);
        Vector2 GetSizeForCellInTableView(TableViewBase tableView, int index);
        TableViewCell GetCellForIndexInTableView(TableViewBase tableView, int index);
    }

    public class TableViewCell : MonoBehaviour
    {
        public virtual string reuseIdentifier => GetType().Name;
    }

    public abstract class TableViewBase : MonoBehaviour
    {
        ITableViewDataSource source;
        bool requiresReload;
        readonly List<TableViewCell> visibleCells = new List<TableViewCell>();
        readonly Dictionary<string, LinkedList<TableViewCell>> reusableCells = new Dictionary<string, LinkedList<TableViewCell>>();
        Transform reusableContainer;

        public ITableViewDataSource dataSource
        {
            get => source;
            set { source = value; requiresReload = true; }
        }

        public float TableContentHeight => transform is RectTransform rt ? rt.rect.height : 0f;

        // Along the table's axis: the offset of a cell of this size that starts at position.
        protected abstract Vector2 CellPosition(float position, Vector2 size);
        protected abstract float Length(Vector2 size);

        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            if (!reusableCells.TryGetValue(reuseIdentifier, out var pool) || pool.Count == 0) return null;
            var cell = pool.First.Value;
            pool.RemoveFirst();
            return cell;
        }

        public void ReloadData()
        {
            requiresReload = false;
            foreach (var cell in visibleCells) Recycle(cell);
            visibleCells.Clear();
            if (source == null) return;
            int count = source.GetNumberOfCellsForTableView(this);
            float position = 0f;
            // Every index the data source counts gets a cell here, laid end to end from position
            // zero, with no regard to scrolling; the Tacticsoft table view creates only the cells
            // inside its visible range.
            for (int i = 0; i < count; i++)
            {
                var size = source.GetSizeForCellInTableView(this, i);
                var cell = source.GetCellForIndexInTableView(this, i);
                if (cell == null) continue;
                cell.transform.SetParent(transform, false);
                cell.gameObject.SetActive(true);
                if (cell.transform is RectTransform rt) { rt.sizeDelta = size; rt.anchoredPosition = CellPosition(position, size); }
                position += Length(size);
                visibleCells.Add(cell);
            }
        }

        void Recycle(TableViewCell cell)
        {
            if (cell == null) return;
            if (reusableContainer == null)
            {
                var go = new GameObject("ReusableCells");
                go.SetActive(false);
                go.transform.SetParent(transform, false);
                reusableContainer = go.transform;
            }
            cell.transform.SetParent(reusableContainer, false);
            if (!reusableCells.TryGetValue(cell.reuseIdentifier, out var pool)) reusableCells[cell.reuseIdentifier] = pool = new LinkedList<TableViewCell>();
            pool.AddLast(cell);
        }

        protected virtual void Update()
        {
            if (requiresReload) ReloadData();
        }
    }

    public class HorizontalTableView : TableViewBase
    {
        protected override Vector2 CellPosition(float position, Vector2 size) => new Vector2(position, 0f);
        protected override float Length(Vector2 size) => size.x;
    }
}
