// Stand-in for EnhancedScroller (EnhancedUI): builds every cell the delegate gives, pooling old ones.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public IEnhancedScrollerDelegate Delegate;
        public float ScrollRectSize = 300f;

        readonly List<EnhancedScrollerCellView> cells = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> pool = new List<EnhancedScrollerCellView>();
        float position;

        public float ScrollPosition
        {
            get { return position; }
            set
            {
                float content = 0f;
                int count = Delegate == null ? 0 : Delegate.GetNumberOfCells(this);
                for (int i = 0; i < count; i++)
                    content += Delegate.GetCellViewSize(this, i);
                position = Mathf.Clamp(value, 0f, Mathf.Max(0f, content - ScrollRectSize));
            }
        }

        /// <summary>true keeps the scroll position (within the new content), false goes back to the top.</summary>
        public void ReloadData(bool scrollPositionFactor = false)
        {
            foreach (var cell in cells)
            {
                cell.gameObject.SetActive(false);
                pool.Add(cell);
            }
            cells.Clear();
            int count = Delegate == null ? 0 : Delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                var cell = Delegate.GetCellView(this, i, i);
                cell.transform.parent = transform;
                cells.Add(cell);
            }
            // EnhancedScroller takes a float factor from 0 to 1 here; this stub's bool only keeps
            // or resets the old offset.
            ScrollPosition = scrollPositionFactor ? position : 0f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            // Pooled cells are matched by class here, whereas EnhancedScroller matches them on the
            // prefab's cellIdentifier.
            var cell = pool.Find(c => c != null && c.GetType() == cellPrefab.GetType());
            if (cell != null)
                pool.Remove(cell);
            else
                cell = Object.Instantiate(cellPrefab);
            cell.gameObject.SetActive(true);
            return cell;
        }
    }
}
