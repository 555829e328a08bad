using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dragonvale {
	/// <summary>
	/// Layout child layout elements in two columns or two rows,
	/// with any number of elements in the cross axis.
	/// </summary>
	/// <remarks>
	/// The layout group is used to specify that the layout should have two columns or two rows, and to specify their sizes.
	/// If there are more than two children, the rows grow to form a grid.
	/// The number of columns can be fitted to the size of a given rect.
	/// </remarks>
	public class MultiColumnLayoutGroup : LayoutGroup
	{
		[SerializeField] protected bool m_childForceExpand = true;
		public bool childForceExpand { get { return m_childForceExpand; } set { SetProperty(ref m_childForceExpand, value); } }

		[SerializeField] protected Vector2 m_spacing = Vector2.zero;
		public Vector2 spacing { get { return m_spacing; } set { SetProperty(ref m_spacing, value); } }

		[SerializeField] protected bool m_vertical = true;
		public bool vertical { get { return m_vertical; } set { SetProperty(ref m_vertical, value); } }

		[SerializeField] protected int m_columns = 2;
		/// <summary>
		/// Zero or negative stored values read as 1, and setting them is ignored, so divisions by
		/// columns never hit zero.
		/// </summary>
		public int columns { get { return m_columns > 0 ? m_columns : 1; } set { if (value > 0) SetProperty(ref m_columns, value); } }

		[SerializeField] protected bool m_fitColumns;
		public bool fitColumns { get { return m_fitColumns;} set { SetProperty(ref m_fitColumns, value); } }

		[SerializeField] protected RectTransform m_fitColumnsToRect;
		/// <summary>
		/// With no rect set the group fits against its own size.
		/// </summary>
		public RectTransform fitColumnsToRect { get { return m_fitColumnsToRect == null ? rectTransform : m_fitColumnsToRect; } set { SetProperty(ref m_fitColumnsToRect, value); } }

		/// <summary>
		/// Called by the layout system to calculate the horizontal layout size.
		/// Also see ILayoutElement
		/// </summary>
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			// Runs before the horizontal pass so both axes and SwapIndexOrder see the same column
			// count.
			if (fitColumns) {
				// When even one child does not fit this yields 0, which the columns setter
				// ignores, keeping the previous count.
				columns = MaxColumnsUsingMinLayout();
			}
			CalcAlongAxis(0);
		}

		/// <summary>
		/// Called by the layout system to calculate the vertical layout size.
		/// Also see ILayoutElement
		/// </summary>
		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1);
		}

		/// <summary>
		/// Called by the layout system
		/// Also see ILayoutElement
		/// </summary>
		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0);
		}

		/// <summary>
		/// Called by the layout system
		/// Also see ILayoutElement
		/// </summary>
		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1);
		}


		/// <summary>
		/// Calculate columns to fit.
		/// Assumes min size layout for children
		/// </summary>
		private int MaxColumnsUsingMinLayout()
		{
			// In a vertical group columns run across the horizontal axis, so fitting measures
			// widths; otherwise heights.
			int axis = vertical ? 0 : 1;
			float totalSize = vertical ? padding.horizontal : padding.vertical;
			float available = fitColumnsToRect.rect.size[axis];
			float lastSize = totalSize;
			int columns = 0;

			int count = rectChildren.Count;
			for (int i = 0; i < count; i++) {
				RectTransform child = rectChildren[i];
				float minSize = LayoutUtility.GetMinSize(child, axis);
				totalSize += minSize;
				// Spacing is added only after a child fits, so trailing spacing never causes
				// rejection. Example: padding 10, available 100, min widths 40 and spacing 5: 50
				// fits, 95 fits, 140 does not, giving 2 columns.
				if (totalSize > available) {
					return columns;
				}
				columns++;
				totalSize += spacing[axis];
			}
			return columns;
		}

		/// <summary>
		/// Calculate the layout element properties for this layout element along the given axis.
		/// </summary>
		/// <param name="axis">The axis to calculate for. 0 is horizontal and 1 is vertical.</param>
		private void CalcAlongAxis(int axis)
		{
			float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
			float totalMin = combinedPadding;
			float totalPreferred = combinedPadding;
			float totalFlexible = 0;
			float minSum = totalMin; 
			float preferredSum = totalPreferred;
			float flexibleSum = totalFlexible;

			// True when this axis runs across the columns, where one child per column is laid side
			// by side and summed; along the other axis a column's children stack.
			bool columnAxis = vertical ^ (axis == 1);
			int count = rectChildren.Count;
			for (int realI = 0; realI < count; realI++) 
			{
				// Children are visited in column-major order, so i % columns and lastInColumn
				// refer to the rearranged index.
				int i = SwapIndexOrder(realI);

				RectTransform child = rectChildren[i];
				float min = LayoutUtility.GetMinSize(child, axis);
				float preferred = LayoutUtility.GetPreferredSize(child, axis);
				float flexible = LayoutUtility.GetFlexibleSize(child, axis);

				if (columnAxis) 
				{
					if (childForceExpand)
						flexible = Mathf.Max(flexible, 1);
					bool first = (i % columns) == 0;
					float computedSpacing = first ? 0 : spacing[axis];
					// Keeps the largest candidate within the current column; the running totals
					// only advance after the column's last child.
					minSum = Mathf.Max(minSum, totalMin + min + computedSpacing);
					preferredSum = Mathf.Max(preferredSum, totalPreferred + preferred + computedSpacing);
					flexibleSum = Mathf.Max(flexibleSum, totalFlexible + flexible);

					if (lastInColumn(i)) {
						totalMin = minSum;
						totalPreferred = preferredSum;
						totalFlexible = flexibleSum;
					}
				}
				else 
				{
					minSum += min + spacing[axis];
					preferredSum += preferred + spacing[axis];
					flexibleSum += flexible;

					if (lastInColumn(i)) {
						// Each column stacks independently, so the group needs the tallest column.
						totalMin = Math.Max(totalMin, minSum);
						totalPreferred = Math.Max(totalPreferred, preferredSum);
						totalFlexible = Math.Max(totalFlexible, flexibleSum);

						minSum = combinedPadding;
						preferredSum = combinedPadding;
						flexibleSum = 0; 
					}
				}
			}

			// swap for column childforceexpand
			if (columnAxis && childForceExpand) {
				// With fewer children than columns, empty columns are reserved at the average
				// child size so force expand keeps the widths. Example: 3 columns, 2 children of
				// width 40 and no padding: 80 plus 40 for the empty column gives 120.
				int remainder = columns - count;
				if (remainder > 0 && count > 0) {
					var colMin = (totalMin - combinedPadding) / count;
					var colPref = (totalPreferred - combinedPadding) / count;
					var colFlex = totalFlexible / count;

					totalMin += colMin * remainder;
					totalPreferred += colPref * remainder;
					totalFlexible += colFlex * remainder;
				}
			}
			// remove last spacing
			if (!columnAxis && count > 0) {
				// Each child added spacing after itself, so the last one is removed once; with
				// several columns only one spacing is subtracted overall.
				totalMin -= spacing[axis];
				totalPreferred -= spacing[axis];
			}

			totalPreferred = Mathf.Max(totalMin, totalPreferred);
			SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
		}

		/// <summary>
		/// Set the positions and sizes of the child layout elements for the given axis.
		/// </summary>
		/// <param name="axis">The axis to handle. 0 is horizontal and 1 is vertical.</param>
		private void SetChildrenAlongAxis(int axis)
		{
			float size = rectTransform.rect.size[axis];

			bool columnAxis = vertical ^ (axis == 1);
			float innerSize = axis == 0 ? padding.left : padding.top;
			float alignmentOnAxis = innerSize;

			// Alignment only applies across columns when nothing can stretch and the preferred
			// size fits.
			if (columnAxis && GetTotalFlexibleSize(axis) == 0 && GetTotalPreferredSize(axis) < size)
				alignmentOnAxis = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));

			float pos = alignmentOnAxis;
			float nextCross = alignmentOnAxis;
			float t = 0;

			// t runs from 0 at min size to 1 at preferred size; equal sizes keep t at 0 and avoid
			// dividing by zero.
			if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
				t = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));

			float itemFlexibleMultiplier = 0;
			if (size > GetTotalPreferredSize(axis)) {
				if (GetTotalFlexibleSize(axis) > 0)
					itemFlexibleMultiplier = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);
			}
			
			int count = rectChildren.Count;
			for (int realI = 0; realI < count; realI++) 
			{
				int i = SwapIndexOrder(realI);

				RectTransform child = rectChildren[i];

				// A child of the first row starts a new column: a new cross position, or the stacking
				// position resets to the start.
				if (i < columns) {
					if (columnAxis) {
						pos = nextCross;
					} else {
						pos = alignmentOnAxis;
					}
				}

				float min = LayoutUtility.GetMinSize(child, axis);
				float preferred = LayoutUtility.GetPreferredSize(child, axis);
				float flexible = LayoutUtility.GetFlexibleSize(child, axis);
				if (columnAxis && childForceExpand)
					flexible = Mathf.Max(flexible, 1);

				float childSize = Mathf.Lerp(min, preferred, t);
				childSize += flexible * itemFlexibleMultiplier;

				SetChildAlongAxis(child, axis, pos, childSize);

				if (columnAxis) {
					// The next column starts after the widest child of this one.
					nextCross = Mathf.Max(nextCross, pos + childSize + spacing[axis]);
				}
				else 
				{
					pos += childSize + spacing[axis];
				}
			}
		}

		/// <summary>
		/// "Redirects" layout elements to be in column major order instead of 
		/// in row major order
		/// </summary>
		int SwapIndexOrder(int i) {
			int count = rectChildren.Count;
			// Ceiling division. Example: 7 children in 3 columns gives 3 rows.
			int rows = (count + columns - 1) / columns;
			// if there's just 1 row, column major order is identical to row major order
			if (rows == 1)
				return i;
			// Index span of the full columns. Example: 7 children, 3 columns, 3 rows: one full
			// column, so span 3; later columns hold one fewer item.
			int rowSize = rows * (count - columns * (rows - 1));
			// Past the full columns each column is one item short, so the index skips the missing
			// slot. Example: i 5 becomes 6.
			int adjusted = i + Math.Max(0, (i - rowSize) / (rows - 1));
			return (adjusted / rows) + columns * (adjusted % rows);
		}

		/// <summary>
		/// Is the child the last in its column?
		/// </summary>
		bool lastInColumn(int i) {
			// Counts from the end, so this only holds for the final row of children.
			return rectChildren.Count - i <= columns;
		}
	}
}
