// Stand-in for EnhancedScroller: a recycling list that asks its delegate for the cell count, the sizes and the
// views of the cells within the viewport and the look-ahead; cells live under a "Container" child, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public delegate void CellViewWillRecycleDelegate(EnhancedScrollerCellView cellView);

    /// <summary>
    /// The viewport is the length of this object's RectTransform rect along <see cref="scrollDirection"/>.
    /// Nothing lays out the UI here, so a rect of zero length (or no RectTransform) counts as a viewport
    /// that holds every cell.
    /// </summary>
    public class EnhancedScroller : MonoBehaviour
    {
        public enum CellViewPositionEnum
        {
            Before,
            After
        }

        public enum ScrollDirectionEnum
        {
            Vertical,
            Horizontal
        }

        public ScrollDirectionEnum scrollDirection;

        /// <summary>Length before the viewport in which cell views are kept alive.</summary>
        public float lookAheadBefore;

        /// <summary>Length after the viewport in which cell views are kept alive.</summary>
        public float lookAheadAfter;

        public CellViewWillRecycleDelegate cellViewWillRecycle;

        private IEnhancedScrollerDelegate _delegate;
        private bool _reloadPending;

        /// <summary>Setting the delegate loads the list on the next frame (callers set it and never reload).</summary>
        public IEnhancedScrollerDelegate Delegate
        {
            get => _delegate;
            set { _delegate = value; _reloadPending = true; }
        }

        private void Update()
        {
            if (_reloadPending) ReloadData();
        }

        private readonly List<float> _offsets = new List<float>();
        private readonly List<float> _sizes = new List<float>();
        private float _totalSize;
        private float _scrollPosition;
        private readonly List<EnhancedScrollerCellView> _activeCellViews = new List<EnhancedScrollerCellView>();
        private readonly Dictionary<EnhancedScrollerCellView, List<EnhancedScrollerCellView>> _recycled =
            new Dictionary<EnhancedScrollerCellView, List<EnhancedScrollerCellView>>();
        private readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> _prefabOf =
            new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();
        private Transform _container;
        private UnityEngine.UI.LayoutElement _lastPadder;

        /// <summary>The padder after the last cell (inactive until a caller sizes it).</summary>
        public UnityEngine.UI.LayoutElement LastPadder
        {
            get
            {
                if (_lastPadder != null) return _lastPadder;
                EnsureContainer();
                var padder = new GameObject("Last Padder");
                padder.transform.SetParent(_container, false);
                padder.SetActive(false);
                return _lastPadder = padder.AddComponent<UnityEngine.UI.LayoutElement>();
            }
        }
        /// <summary>Distance from the start of the list to the start of the viewport.</summary>
        public float ScrollPosition
        {
            get => _scrollPosition;
            set
            {
                _scrollPosition = Mathf.Clamp(value, 0, ScrollSize);
                RefreshVisibleCells();
            }
        }

        private float ViewportSize
        {
            get
            {
                var rectTransform = GetComponent<RectTransform>();
                if (rectTransform == null) return 0;
                return scrollDirection == ScrollDirectionEnum.Vertical ? rectTransform.rect.height : rectTransform.rect.width;
            }
        }

        private float ScrollSize => Mathf.Max(0, _totalSize - ViewportSize);

        /// <summary>Asks the delegate for the cells again and shows those in view, at the given fraction of the scroll size.</summary>
        public void ReloadData(float scrollPositionFactor = 0)
        {
            _reloadPending = false;
            RecycleAllCells();
            _offsets.Clear();
            _sizes.Clear();
            _totalSize = 0;
            // Without a delegate the list is empty.
            var count = Delegate?.GetNumberOfCells(this) ?? 0;
            for (var i = 0; i < count; i++)
            {
                var size = Delegate.GetCellViewSize(this, i);
                _offsets.Add(_totalSize);
                _sizes.Add(size);
                _totalSize += size;
            }
            _scrollPosition = Mathf.Clamp01(scrollPositionFactor) * ScrollSize;
            RefreshVisibleCells();
        }

        public void SetScrollPositionImmediately(float scrollPosition) => ScrollPosition = scrollPosition;

        /// <summary>The list never loops here, so there is no loop jump to hold off.</summary>
        public void IgnoreLoopJump(bool ignore)
        {
        }

        /// <summary>The scroll position that puts the cell's start (Before) or end (After) at the start of the viewport.</summary>
        public float GetScrollPositionForCellViewIndex(int cellViewIndex, CellViewPositionEnum insertPosition)
        {
            return insertPosition == CellViewPositionEnum.Before
                ? _offsets[cellViewIndex]
                : _offsets[cellViewIndex] + _sizes[cellViewIndex];
        }

        /// <summary>The cell view shown for the data index, or null when that cell is out of view.</summary>
        public EnhancedScrollerCellView GetCellViewAtDataIndex(int dataIndex)
        {
            return _activeCellViews.Find(cellView => cellView.dataIndex == dataIndex);
        }

        /// <summary>A recycled copy of the prefab, or a new one under the container; the delegate fills it.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnsureContainer();
            EnhancedScrollerCellView cellView;
            if (_recycled.TryGetValue(cellPrefab, out var recycled) && recycled.Count > 0)
            {
                cellView = recycled[recycled.Count - 1];
                recycled.RemoveAt(recycled.Count - 1);
            }
            else
            {
                cellView = Instantiate(cellPrefab.gameObject).GetComponent<EnhancedScrollerCellView>();
                cellView.transform.SetParent(_container, false);
                _prefabOf[cellView] = cellPrefab;
            }
            cellView.gameObject.SetActive(true);
            return cellView;
        }

        /// <summary>Removes every cell view, the recycled ones included.</summary>
        public void ClearAll()
        {
            RecycleAllCells();
            foreach (var list in _recycled.Values)
            {
                foreach (var cellView in list)
                {
                    _prefabOf.Remove(cellView);
                    if (cellView != null) Destroy(cellView.gameObject);
                }
            }
            _recycled.Clear();
            _offsets.Clear();
            _sizes.Clear();
            _totalSize = 0;
            _scrollPosition = 0;
        }

        private void RefreshVisibleCells()
        {
            for (var i = _activeCellViews.Count - 1; i >= 0; i--)
            {
                if (!IsInView(_activeCellViews[i].dataIndex)) Recycle(_activeCellViews[i]);
            }
            for (var dataIndex = 0; dataIndex < _sizes.Count; dataIndex++)
            {
                if (!IsInView(dataIndex) || GetCellViewAtDataIndex(dataIndex) != null) continue;
                var cellView = Delegate.GetCellView(this, dataIndex, dataIndex);
                cellView.dataIndex = dataIndex;
                cellView.cellIndex = dataIndex;
                _activeCellViews.Add(cellView);
            }
        }

        private bool IsInView(int dataIndex)
        {
            if (dataIndex >= _sizes.Count) return false;
            var viewport = ViewportSize;
            if (viewport <= 0) return true;
            var start = _scrollPosition - lookAheadBefore;
            var end = _scrollPosition + viewport + lookAheadAfter;
            return _offsets[dataIndex] < end && _offsets[dataIndex] + _sizes[dataIndex] > start;
        }

        private void RecycleAllCells()
        {
            for (var i = _activeCellViews.Count - 1; i >= 0; i--) Recycle(_activeCellViews[i]);
        }

        private void Recycle(EnhancedScrollerCellView cellView)
        {
            _activeCellViews.Remove(cellView);
            if (cellView == null) return;
            cellViewWillRecycle?.Invoke(cellView);
            cellView.gameObject.SetActive(false);
            if (!_prefabOf.TryGetValue(cellView, out var prefab)) return;
            if (!_recycled.TryGetValue(prefab, out var list)) _recycled[prefab] = list = new List<EnhancedScrollerCellView>();
            list.Add(cellView);
        }

        private void EnsureContainer()
        {
            if (_container != null) return;
            _container = new GameObject("Container").transform;
            _container.SetParent(transform, false);
        }
    }
}
