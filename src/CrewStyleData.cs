/*
 * ScriptableObject describing a crew member: its type, id, face image id and text ids. Its colors
 * are fetched lazily from ColorSettings using keys built from the member type.
 */
using System;

using UnityEngine;

public class CrewStyleData : ScriptableObject
{
	#region Member variables
	[Header("Identification")]
	public CrewMemberType	member;
	public string			memberID;

	[Header("Image ID")]
	public string           faceImageID;

	[Header("SID's")]
	public string			memberNameSid;
	public string			memberDescriptionSid;
	public string			sendOnMissionDescriptionSid;

	/// <summary>
	/// These fields are not serialized, so the cache flags and colors start over each time the
	/// asset is loaded.
	/// </summary>
	[NonSerialized]
	private bool            m_memberColorUpdated;
	[NonSerialized]
	private bool            m_textColorUpdated;

	[NonSerialized]
	private Color           m_memberColor = Color.white;
	[NonSerialized]
	private Color           m_textColor = Color.white;
   
	#endregion

	#region Properties
	public Color memberColor
	{
		get
		{
			// The lookup repeats on every read until it returns something other than white, so a
			// color that really is white is fetched each time. A member whose name lowercases to x
			// reads the key crew_x_main_color.
			if(!m_memberColorUpdated)
			{
				m_memberColor = ColorSettings.GetColorForKey("crew_"+member.ToString().ToLower()+"_main_color");
				m_memberColorUpdated = m_memberColor != Color.white;
            }
			return m_memberColor;
		}
	}

	public Color descriptionColor
	{
		get
		{
			if(!m_textColorUpdated)
			{
				m_textColor = ColorSettings.GetColorForKey("crew_"+member.ToString().ToLower()+"_text_color");
				m_textColorUpdated = m_textColor != Color.white;
            }
			return m_textColor;
		}
	}
    #endregion
}
