using UnityEngine;

public class PoolableObject : MonoBehaviour {
	
	protected Renderer[] m_renderers;
	protected bool m_awaking = true;
	
	protected virtual void Awake()
	{
		m_renderers = GetComponentsInChildren<Renderer>();
	}
	
	/// <summary>
	/// setup runs every time the object is enabled, which is every time it is taken from the pool.
	/// </summary>
	void OnEnable()
	{
		setup();
		m_awaking = true;
	}
	
	public virtual void setup()
	{
		
	}
	
	protected virtual void Update()
	{
		// An object goes back to the pool once it has been seen and then none of its renderers
		// can be seen by any camera; until it is first seen it is still awaking.
		if( isVisible() )
		{
			m_awaking = false;
		}
		else if( !m_awaking )
		{
			gameObject.SetActive(false);
		}
	}
	
	public bool isVisible()
	{
		foreach(Renderer renderer in m_renderers)
		{
			if(renderer.isVisible)
				return true;
		}
		return false;
	}
	
	public virtual void remove()
	{
		
	}
	
	protected virtual void OnDisable()
	{
		remove();
	}
}
