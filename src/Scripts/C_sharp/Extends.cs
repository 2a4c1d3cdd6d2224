/*
 * Extension methods that turn a Vector2 into an XZ-plane Vector3, with Y set to 0 or -1.
 */
using UnityEngine;

public static class Extends
{
	public static Vector3 Horizontal(this Vector2 vector)
	{
		return new Vector3(vector.x, 0, vector.y);
	}

    public static Vector3 HorizontalGravity(this Vector2 vector)
    {
        return new Vector3(vector.x, - 1f, vector.y);
    }
}
