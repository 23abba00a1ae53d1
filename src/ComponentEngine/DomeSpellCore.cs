/*
 * Spell entity in the component manager, identified by a reference id and a base id.
 */
using UnityEngine;
using ComponentEngine;

namespace ComponentEngine
{
public class DomeSpellCore :DomeComponentManager
{
	public int iRefId;

	public int iBaseId;

	public DomeSpellCore(int refid,int baseid)
	{
		iRefId=refid;
		iBaseId=baseid;
	}
}
}
