using UnityEngine;

/// <summary>
/// Survives scene loads and shows one randomly chosen sprite.
/// </summary>
public class LoadScreenLogo : MonoBehaviour {
	
	public Sprite[] m_sprites;
	[SerializeField]
	protected SpriteRenderer m_renderer;
	
	protected Vector3 m_position = Vector3.zero;
	
	// Use this for initialization
	void Start () {	
		DontDestroyOnLoad(gameObject);		
		m_renderer.sprite = m_sprites[Random.Range(0, m_sprites.Length)];
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
