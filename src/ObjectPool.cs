/*
 * Builds m_pool_amount copies of a template up front and hands out inactive ones round-robin. The
 * pool grows by one when all are busy and m_grows is set; otherwise it returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour {
	
	public GameObject m_object;
	public Transform m_object_parent;
	public int m_pool_amount = 20;
	public bool m_grows = true;
	
	List<GameObject> m_pool;
	int m_pool_pos = 0;
	
	void Awake()
	{
		m_pool = new List<GameObject>(m_pool_amount);
		// Clones copy the template's active state, so deactivating it first makes every pooled
		// copy start inactive.
		m_object.SetActive(false);
		for(int i = 0; i < m_pool_amount; i++)
		{
			spawnObect();
		}
	}
	
	public GameObject getObject()
	{
		for(int i = 0; i < m_pool.Count; i++)
		{
			// Searches from the last index handed out. For example, with 4 objects at position 2
			// where objects 2 and 3 are active, it returns object 0. The caller must activate the
			// result, or the next call returns the same object.
			if( !m_pool[(m_pool_pos + i) % m_pool.Count].activeInHierarchy)
			{
				m_pool_pos = (m_pool_pos + i) % m_pool.Count;
				return m_pool[m_pool_pos];
			}
		}
		
		//expand pool
		if(m_grows)
		{
			return spawnObect();
		}
		
		return null;
	}
	
	GameObject spawnObect()
	{
		GameObject new_object = (GameObject)MonoBehaviour.Instantiate(m_object);
		m_pool.Add(new_object);
		if(m_object_parent != null)
		{
			new_object.transform.parent = m_object_parent.transform;
		}
		return new_object;
	}
	
	protected void OnDestroy()
	{
		m_object.SetActive(true);
	}
}
