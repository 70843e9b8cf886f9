/*
 * Keeps a GridLayoutGroup's cell width and/or height equal to the same object's RectTransform
 * size, rechecking every frame and in edit mode; Start runs one pass right away.
 */
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class SizeGridCellToFit : MonoBehaviour {
	
	public bool cellWidth = true;
	public bool cellHeight = false;

	private RectTransform m_rect;
	private GridLayoutGroup m_grid;



	// Use this for initialization
	void Start () {
		Update ();
	}
	
	// Update is called once per frame
	void Update () {

		// The grid is only looked up together with the rect, so both must be on this object.
		if (m_rect == null) {
			m_rect = gameObject.GetComponent<RectTransform>();	
			m_grid = gameObject.GetComponent<GridLayoutGroup>();
		}

		if (cellWidth) {
			Vector2 cellSize = m_grid.cellSize;
			if (cellSize.x != m_rect.rect.width) {
				cellSize.x = m_rect.rect.width;
				m_grid.cellSize = cellSize;
			}
		}

		if (cellHeight) {
			Vector2 cellSize = m_grid.cellSize;
			if (cellSize.y != m_rect.rect.height) {
				cellSize.y = m_rect.rect.height;
				m_grid.cellSize = cellSize;
			}
		}

	}
}
