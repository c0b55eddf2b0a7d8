/*
 * Holds one scene row; Init turns the curved_parms text into the Vector4 array kept in fields, and
 * must run before that array is read.
 */
using UnityEngine;
using DG.Tweening;
using System.Globalization;

public class ConfigSceneData : ConfigBase
{
	public int		id;
	public string	name;
	public int		fog_id;
	public int		head;
	public int		tail;
	public int[]	middle;
	public string	effect_weather;
	public int		distance;
	public int		init_num;
	public int		track_num;
	public string	distant_view;
	public string	music;
	public string	curved_parms;

	public struct Fields
	{
		public Vector4[]	curved_parms_v4s;
	}
	public Fields	fields;
	
	public void Init()
	{
		ParseCurvedParms();
	}
	
	void ParseCurvedParms()
    {
		if (string.IsNullOrEmpty(curved_parms))
        {
			// Empty or missing text still yields a one-element zero array, so element 0 can always
			// be read.
			fields.curved_parms_v4s = new Vector4[]{Vector4.zero};
            return;
        }
		
		// For example, "1.5,2;0,3" gives (1.5,2,0,0) and (0,3,0,0); the invariant culture keeps
		// '.' as the decimal mark on any locale.
		string[]	cs = curved_parms.Split(';');
		fields.curved_parms_v4s = new Vector4[cs.Length];
		
		for (int i = 0, imax = cs.Length; i < imax; ++i)
        {
	        string[]	fs = cs[i].Split(',');
			ref Vector4 v4 = ref fields.curved_parms_v4s[i];
			v4 = new Vector4(float.Parse(fs[0], CultureInfo.InvariantCulture), float.Parse(fs[1], CultureInfo.InvariantCulture), 0f, 0f);
        }
    }
}
