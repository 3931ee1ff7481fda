/*
 * Builds a rotating carousel of hero selection items and reports which hero is at the front. Awake
 * instantiates one item per prefab under the container. The order of SelectionItems is the
 * carousel order, and each item's Animator receives its index as "Position". The left and right
 * buttons rotate that list by one, reapply the positions and raise SelectionChanged with the front
 * item's hero name. Update also reapplies the positions and selection stars every frame, using
 * HeroData's current hero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class HeroSelectionPrefab {
  public string Name;
  public GameObject Prefab;
}

public class HeroSelectionListController : MonoBehaviour {
  public GameObject HeroItemContainer;

  public List<HeroSelectionPrefab> SelectionPrefabs;

  public event Action<string> SelectionChanged;

  private List<GameObject> SelectionItems;

  public string CurrentSelection {
    get {
      // The front of the carousel is always index 0, so this throws if no prefabs were configured.
      GameObject obj = SelectionItems[0];
      HeroSelectionItem selectionItem = obj.GetComponent<HeroSelectionItem>();

      return selectionItem.HeroName;
    }
  }


	// Use this for initialization
	void Awake () {
    if (SelectionItems == null) {
      SelectionItems = new List<GameObject>();

      for (int i = 0; i < SelectionPrefabs.Count; i++) {
        GameObject selectionItemPrefab = SelectionPrefabs[i].Prefab;

        GameObject selectionItemObj = Instantiate(selectionItemPrefab);

        selectionItemObj.transform.SetParent(HeroItemContainer.transform);

        Animator anim = selectionItemObj.GetComponent<Animator>();
        anim.SetInteger("Position", i);

        SelectionItems.Add(selectionItemObj);

      }
    }
	}

  void Start() {
  }

	// Update is called once per frame
	void Update () {
    SetAnimations();
	}

  public void MenuOpening() {

  }

  public void MenuClosing() { 

  }


  private void SetAnimations() {
    // The star goes on whichever item matches HeroData's current hero, which need not be the front
    // item.
    for (int i = 0; i < (SelectionItems.Count); i++) {
      GameObject selectionItemObj = SelectionItems[i];

      Animator anim = selectionItemObj.GetComponent<Animator>();
      anim.SetInteger("Position", i);

      HeroSelectionItem selectionItem = selectionItemObj.GetComponent<HeroSelectionItem>();
      if (selectionItem.HeroName == HeroData.Instance.CurrentHeroName) {
        selectionItem.Select();
      } else {
        selectionItem.Unselect();
      }

    }
  }


  public void LeftButtonPressed() {
    // Rotates left: items A, B, C become B, C, A, so B becomes the current selection.
    GameObject leftMostObj = SelectionItems[0];
    SelectionItems.RemoveAt(0);
    SelectionItems.Add(leftMostObj);

    SetAnimations();

    if (SelectionChanged != null)
      SelectionChanged( CurrentSelection );
  }

  public void RightButtonPressed() {
    // Rotates right: items A, B, C become C, A, B, so C becomes the current selection.
    GameObject rightMostObj = SelectionItems[SelectionItems.Count - 1];
    SelectionItems.RemoveAt(SelectionItems.Count - 1);
    SelectionItems.Insert(0, rightMostObj);

    SetAnimations();

    if (SelectionChanged != null)
      SelectionChanged( CurrentSelection );
  }
}
