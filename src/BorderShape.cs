/*
 * Declares an AbstractShape subtype that adds no members of its own.
 */
using UnityEngine;

public class BorderShape : AbstractShape
{

}
