/*
 * Base system class whose Update does nothing unless a subclass overrides it.
 */
using UnityEngine;
using ComponentEngine;

namespace ComponentEngine
{
	public class DomeSystem
	{   
 
		public virtual void Update(){}
  
	}
}
