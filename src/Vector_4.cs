using System;

/// <summary>
/// This is a class, unlike Unity's Vector4 struct. Assignment shares one instance, so a change
/// through one variable shows in the other.
/// </summary>
public class Vector_4
{
	//==============================
	//The Vector_4 class stores four
	//Float values.  Although identical
	//to the built in Unity Vector4 class,
	//this is a sepreate all-encompassing
	//class for vectors built from scratch.
	//==============================


	//==============================
	//Class Variables.  These values
	//contain the x, y, z and w variables
	//of the vector.
	//==============================

	public float x;
	public float y;
	public float z;
	public float w;
	//==============================

	//==============================
	//Vector_4 Class Constructor.
	//==============================
	
	public Vector_4 (float xx, float yy, float zz, float ww)
	{
		x = xx;
		y = yy;
		z = zz;
		w = ww;
	}
	
	
	/// <summary>
	/// Converts a x,y,z,w vector to a string.
	/// </summary>
	/// <returns>
	/// A <see cref="System.String"/> representing the vector in x,y,z,w format.
	/// </returns>
	public override string ToString ()
	{
		// "N" uses culture-specific group separators and two decimals, e.g. 0.5 prints as "0.50".
		return string.Format ("({0:N},{1:N},{2:N},{3:N})", x, y, z,w);
	
	}//==============================
	
}
