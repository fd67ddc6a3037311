/*
 * In Start, clears the flag marking the product request as finished and builds a map from purchase
 * slots 0 through 6 to product id strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class DmIAPHandler : MonoBehaviour 
{
	private int				m_productIter;
	
	private bool			m_productRequestFinished;

	private Dictionary<int, string> productIdMap;

	void Start() 
	{
		m_productRequestFinished = false;
		productIdMap = new Dictionary<int, string>();
		productIdMap[0] = "dm_chip_01";
		productIdMap[1] = "dm_chip_02";
		productIdMap[2] = "dm_chip_03";
		productIdMap[3] = "dm_chip_04";
		productIdMap[4] = "dm_chip_05";
		productIdMap[5] = "dm_chip_06";
		productIdMap[6] = "dm_chip_07";
	}
	
	void OnEnable()
	{
	}

	void OnDisable()
	{
	}
}
