/*
 * Player settings stored as XML under a gameData root, with key as an attribute, Saying as saying,
 * and Speed left out.
 */
using UnityEngine;
using System.Xml.Serialization;

[XmlRoot("gameData")]
public class GameData {
	
	//logins	
	[XmlAttribute("key")]
	public string key;
	
	public string PlayerName;
	
	public float MusicVolume;
	
	public GameData(){
		PlayerName = "Player";		
		MusicVolume = 0.6f;	
	}
	
	[XmlIgnore]public int Speed{get;set;}
	
	[XmlElement("saying")]
	public string Saying{get;set;}	

}
