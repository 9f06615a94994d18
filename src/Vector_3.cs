/// <summary>
/// This is a class, unlike Unity's Vector3 struct. Assignment shares one instance, so a change
/// through one variable shows in the other.
/// </summary>
public class Vector_3
{
	//==============================
	//The Vector_3 class stores three
	//Float values.  Although identical
	//to the built in Unity Vector3 class,
	//this is a sepreate all-encompassing
	//class for vectors built from scratch.
	//==============================


	//==============================
	//Class Variables.  These values
	//contain the x,y, and z variables
	//of the vector.
	//==============================

	public float x;
	public float y;
	public float z;
	//==============================

	//==============================
	//Vector_3 Class Constructor.
	//==============================
	
	public Vector_3 (float xx, float yy, float zz)
	{
		x = xx;
		y = yy;
		z = zz;
	}
	
	
	/// <summary>
	/// Converts a x,y,z vector to a string.
	/// </summary>
	/// <returns>
	/// A <see cref="System.String"/> representing the vector in x,y,z format.
	/// </returns>
	public override string ToString ()
	{
		// "N" formats with the current culture, e.g. 1234.5 prints as "1,234.50" in en-US.
		return string.Format ("({0:N},{1:N},{2:N})", x, y, z);
	
	}//==============================
	
}
