/*
 * An empty MonoBehaviour subclass with an explicit public parameterless constructor.
 */
using UnityEngine;
public class Behaviour : MonoBehaviour
{
	public Behaviour() { }
}
