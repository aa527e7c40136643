/*
 * Holds one level's flat layout. Awake takes the board side from its length (25 cells gives 5) and
 * publishes itself statically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelConfig : MonoBehaviour
{
	public static LevelConfig config;
	public List<string> shortestPaths;
	public int[] configArray;
	public int tableSize;

	void Awake()
    {
		tableSize = (int)Math.Sqrt(configArray.Length);
		config = this;
	}
}
