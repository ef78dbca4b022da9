/*
 * Writes a level and its places as comma-separated integers, level first, and reads that text back
 * into the struct.
 */
using System;
using System.Collections.Generic;
public struct DogtagData
{
	public int level;
	public List<int> places;
    public override string ToString() {
        string text = level.ToString();
	foreach(int i in places) {
		text += "," + i.ToString();
	}
	return text;
    }

    public void FromString(string s) {
	string[] parts = s.Split(new char[] {','});
	this.level = Int32.Parse(parts[0]);
	for (int i = 1; i<parts.Length; ++i) {
		// Appends to whatever places already holds, so the list must exist beforehand.
		this.places.Add(Int32.Parse(parts[i]));
	}
    }
}
