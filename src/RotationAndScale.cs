/*
 * Serializable pairing of a number and a connector with a rotation and a scale that defaults to
 * one.
 */
using System;
using UI;
using UnityEngine;
using VoxelBusters.DesignPatterns;
using Random = UnityEngine.Random;

[Serializable]
public class RotationAndScale
{
	public int number;
	public ModuleConnector connector;
	public Vector3 rotation;
	public Vector3 scale = new Vector3(1f, 1f, 1f);
}
