/*
 * Fills company, user and password from the matching keys of a JSON object text.
 */
using UnityEngine;
using SimpleJSON;
using Debug = UnityEngine.Debug;

public class Credentials
{
	// fields read from text json
	public string company;
	public string user;
	public string password;
	public bool isAdmin = false;
	public void FromJSON(string jsonText)
	{
		var json = JSON.Parse(jsonText);
		company = json["Company"];
		user = json["User"];
		password = json["Password"];
		// Only the exact string "1" sets isAdmin; any other value leaves its previous value in
		// place.
		if (json["isAdmin"].Value == "1")
		{
			this.isAdmin = true;
		}
	}

} // Credentials
