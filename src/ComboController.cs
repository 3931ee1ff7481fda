/*
 * Spawns a combo display from ComboPrefab as a child of this object, sets the number it shows and
 * returns the new object. Later copies of the component destroy themselves, so Instance keeps the
 * first.
 */
using UnityEngine;

public class ComboController : MonoBehaviour
{
	public static ComboController Instance
	{
		get;
		private set;
	}

	public GameObject ComboPrefab;

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
	}

	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{

	}

	public GameObject AddCombo(int comboAmount)
	{
		GameObject comboObj = Instantiate(ComboPrefab);

		comboObj.transform.SetParent(gameObject.transform);
		ComboPresentation combo = comboObj.GetComponent<ComboPresentation>();

		combo.SetValue(comboAmount);

		return comboObj;
	}
}
