using System;
using System.Reflection;
using System.Collections;
namespace EvlaLix
{
	/// <summary>
	/// Basic Construct object
	/// </summary>
	public abstract class BaseObject:ICloneable
	{
		/// <summary>
		/// Imp ICloneable
		/// </summary>
		/// <returns>return new BaseObject with copy of member</returns>
		public object Clone()
		{
			// Needs a public parameterless constructor; fields start at their defaults and are
			// then overwritten one by one.
			object o = System.Activator.CreateInstance(this.GetType());
			// Index i pairs these public fields with the source's by position, both taken from the
			// same runtime type.
			FieldInfo[] fi  =  o.GetType().GetFields();
			int i  =  0;
			Type t;
			ICloneable i_Clone;
			Type t_Ienumerable;
			IEnumerable i_Enumerable;
			Type t_IList;
			Type t_IDictionary;
			int j;
			IList i_list;
			ICloneable i_ItemClone;
			IDictionary i_idictionary;
			

			foreach(FieldInfo f in this.GetType().GetFields())
			{
				t =  f.FieldType.GetInterface("ICloneable",true);
				if(t!=null)//copy BaseObject
				{
					i_Clone = (ICloneable)f.GetValue(this);
					// A null cloneable field stays null rather than throwing.
					fi[i].SetValue(o,i_Clone != null ? i_Clone.Clone() : null);
				}
				else
				{
					//copy value
					fi[i].SetValue(o,f.GetValue(this));
				}

				//copy Array(BaseObjects or value)
				t_Ienumerable  = f.FieldType.GetInterface("IEnumerable",true);
				// Collections get a second pass: the list or dictionary already set on the copy
				// has its cloneable items replaced.
				if(t_Ienumerable != null && f.GetValue(this) != null)
				{
					i_Enumerable = (IEnumerable) f.GetValue(this);
					t_IList = fi[i].FieldType.GetInterface("IList",true);
					t_IDictionary = fi[i].FieldType.GetInterface("IDictionary",true);
					j = 0;
					if(t_IList != null)
					{
						// Writes by position, so the copied list must already hold as many items
						// as the source. A list that is not cloneable itself was copied by reference
						// above, so the copy gets a list of its own holding the source's items.
						i_list = (IList) fi[i].GetValue(o);
						if(i_list == i_Enumerable)
						{
							i_list = (IList) System.Activator.CreateInstance(i_Enumerable.GetType(), i_Enumerable);
							fi[i].SetValue(o,i_list);
						}
						foreach(object ii in i_Enumerable)
						{
							t =  ii == null ? null : ii.GetType().GetInterface("ICloneable",true);
							if(t!=null)
							{
								i_ItemClone = (ICloneable)ii;
								// Items that are null or not cloneable keep whatever the copy
								// already holds at that slot.
								i_list[j] = i_ItemClone.Clone(); 
							}
							j++;
						}
					}
					else if(t_IDictionary != null)
					{
						i_idictionary = (IDictionary) fi[i].GetValue(o);
						// As with lists: a dictionary copied by reference is replaced by one of its own.
						if(i_idictionary == i_Enumerable)
						{
							i_idictionary = (IDictionary) System.Activator.CreateInstance(i_Enumerable.GetType(), i_Enumerable);
							fi[i].SetValue(o,i_idictionary);
						}
						j = 0;
						// Entries are read through IDictionary, whose enumerator gives DictionaryEntry
						// items for generic dictionaries too.
						foreach(DictionaryEntry de in (IDictionary) i_Enumerable)
						{
							t =  de.Value == null ? null : de.Value.GetType().GetInterface("ICloneable",true);
							if(t!=null)
							{
								i_ItemClone = (ICloneable)de.Value;
								// Only values are cloned; keys are reused as they are.
								i_idictionary[de.Key] = i_ItemClone.Clone();
							}
							j++;
						}
					}

				}
				i++;
			}

			return o;
		}
	}
}
