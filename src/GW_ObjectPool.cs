using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A named pool of copies of one prefab, made at Awake and kept inactive under the pool until they are handed out.
/// </summary>
public class GW_ObjectPool : MonoBehaviour
{
	public string m_poolName;
	public GameObject m_prefab;
	public int m_poolSize = 50;

	private List<Transform> m_instances = new List<Transform>();
	private List<Transform> m_activeInstances = new List<Transform>();

	public List<Transform> ActiveInstances { get { return m_activeInstances; } }

	/// <summary>
	/// The loaded scene's pool of that name, or null.
	/// </summary>
	public static GW_ObjectPool GetPool(string poolName)
	{
		foreach (GW_ObjectPool pool in FindObjectsOfType<GW_ObjectPool>())
			if (pool.m_poolName == poolName)
				return pool;
		return null;
	}

	void Awake()
	{
		for (int i = 0; i < m_poolSize; i++)
		{
			GameObject copy = Instantiate(m_prefab);
			copy.transform.parent = transform;
			copy.SetActive(false);
			m_instances.Add(copy.transform);
			foreach (IPoolObjectWrapper wrapper in copy.GetComponents<IPoolObjectWrapper>())
				wrapper.OnPoolCreate(this);
		}
	}

	/// <summary>
	/// Activates a free copy at the position, or returns null when all are out.
	/// </summary>
	public Transform GetInstance(Vector3 position)
	{
		foreach (Transform t in m_instances)
		{
			if (m_activeInstances.Contains(t))
				continue;
			t.position = position;
			m_activeInstances.Add(t);
			t.gameObject.SetActive(true);
			return t;
		}
		return null;
	}

	public void ReleaseInstance(Transform instance)
	{
		foreach (IPoolObjectWrapper wrapper in instance.GetComponents<IPoolObjectWrapper>())
			wrapper.OnPoolRelease();
		instance.gameObject.SetActive(false);
		m_activeInstances.Remove(instance);
	}
}
