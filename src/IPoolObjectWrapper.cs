/*
 * Lets pooled objects react when a GW_ObjectPool creates or releases them.
 */
using UnityEngine;

interface IPoolObjectWrapper
{
	void OnPoolCreate(GW_ObjectPool p_pool) ;
	void OnPoolRelease();
	
}
