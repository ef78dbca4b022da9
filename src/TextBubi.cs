/*
 * Text label that attaches to another UI object. CreateTextBubi instantiates the "TextBubi" prefab
 * from Resources and links it with a chosen TextAnchor. LinkToGameObject reparents the Description
 * text under the target, anchors it to a point of the target's rect picked from the alignment, and
 * offsets it by half its own size. The enable and disable handlers show and hide the Description
 * object directly.
 */
using UnityEngine;
using UnityEngine.UI;



/// <summary>
/// Текст.
/// </summary>
public class TextBubi : MonoBehaviour {

	// Описание предмета.
	public Text Description;
	RectTransform Description_rt;
	
	// Линия
	public RectTransform line;
	
	// к какому объекту прицеплен.
	GameObject linked_object = null;
	RectTransform linked_object_rt = null;
	
	Vector2 edge = Vector2.zero;
	
// ---- Методы ---- //
	// Добавить
	public static TextBubi CreateTextBubi(GameObject link_to_object, TextAnchor _align) {
		GameObject TB = Resources.Load("TextBubi") as GameObject;
		if (TB) {
			TB = Instantiate(TB) as GameObject;
		}
		// The prefab is linked without a line.
		TB.GetComponent<TextBubi>().LinkToGameObject (link_to_object, _align, false);
		return TB.GetComponent<TextBubi>();
	}
	
// ---- ---- //
	void Awake () {
		// Caches the RectTransform, which LinkToGameObject needs to read the text size and set its
		// anchors.
		Description_rt = Description.GetComponent<RectTransform>();
		line.gameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Прицепить tb к game object
	/// </summary>
	public void LinkToGameObject(GameObject _o, TextAnchor _align, bool draw_line = false) {
		
		// The RectTransform is looked up again only when the target object changes.
		if (linked_object != _o) {
			linked_object = _o;
			linked_object_rt = _o.GetComponent<RectTransform>();
		}
		
		Description.transform.SetParent(_o.transform);
		
		// The anchor is the mirror of the alignment. A left-aligned text anchors to the target's
		// right edge (x = 1), and an upper-aligned text anchors to its bottom edge (y = 0).
		Vector2 halfAnchor = Vector2.zero;
		switch (_align) {
		case TextAnchor.UpperLeft:
		case TextAnchor.MiddleLeft:
		case TextAnchor.LowerLeft:
			halfAnchor.x = 1;
			break;
		case TextAnchor.UpperCenter:
		case TextAnchor.MiddleCenter:
		case TextAnchor.LowerCenter:
			halfAnchor.x = 0.5f;
			break;
		case TextAnchor.UpperRight:
		case TextAnchor.MiddleRight:
		case TextAnchor.LowerRight:
			halfAnchor.x = 0;
			break;
		}
		
		switch (_align) {
		case TextAnchor.LowerLeft:
		case TextAnchor.LowerCenter:
		case TextAnchor.LowerRight:
			halfAnchor.y = 1;
			break;
		case TextAnchor.MiddleLeft:
		case TextAnchor.MiddleCenter:
		case TextAnchor.MiddleRight:
			halfAnchor.y = 0.5f;
			break;
		case TextAnchor.UpperLeft:
		case TextAnchor.UpperCenter:
		case TextAnchor.UpperRight:
			halfAnchor.y = 0;
			break;
		}
		
		// направление текста
		edge = new Vector2 (Description_rt.rect.width*(halfAnchor.x-0.5f),
		                    Description_rt.rect.height*(halfAnchor.y-0.5f)
		                    );
		
		
		Description_rt.anchorMin = halfAnchor;
		Description_rt.anchorMax = halfAnchor;
		Description_rt.anchoredPosition = edge;
		
		Description.alignment = _align;

	}
	
	/// <summary>
	/// Линк to game object
	/// </summary>
	/// <param name="_o">объект</param>
	public void LinkToGameObject(GameObject _o, bool draw_line = true) {
		
		if (linked_object != _o) {
			linked_object = _o;
			linked_object_rt = _o.GetComponent<RectTransform>();
		}
	}

	/// <summary>
	/// Скрыть описание.
	/// </summary>
	void OnDisable() {
		// The Description has been reparented under the linked object, so this object's active
		// state no longer reaches it and must be passed on by hand.
		Description.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Показать описание.
	/// </summary>
	void OnEnable() {
		Description.gameObject.SetActive(true);
	}
}
