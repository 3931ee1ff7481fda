using UnityEngine;

/// <summary>
/// Singleton holder; a second instance destroys its own object.
/// </summary>
public class MonsterController : MonoBehaviour
{

  public static MonsterController Instance { get; private set; }
  
  void Awake()
  {
    
    if (Instance != null && Instance != this)
    {
      Destroy(this.gameObject);
      return;
    }
	      Instance = this;     
  }  
  
  // Use this for initialization
  void Start ()
  {
  
  }
  
  // Update is called once per frame
  void Update ()
  {
  
  }
}
