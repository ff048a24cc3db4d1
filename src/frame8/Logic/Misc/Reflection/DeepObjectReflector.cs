/*
 * Resolves a dot-separated member path, such as a.b.c, against an object at runtime through
 * reflection. The path is turned into a cached linked list: the head holds the model's type, and
 * each later node holds one segment's field or property plus a delegate that reads it.
 * GetTargetValue builds this chain on first use, or when the model doesn't fit the cached head
 * type, then walks it, passing each value it reads to the next node.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace frame8.Logic.Misc.Reflection
{
	public class DeepObjectReflector
	{
		private string _TargetPath;
		private DataNode _DataNode;

		public DeepObjectReflector(string targetPath)
		{
			_TargetPath = targetPath;
		}

		public string TargetPath
		{
			get
			{
				return _TargetPath;
			}
			set
			{
				_TargetPath = value;
				_DataNode = null;
			}
		}

		private void CollectAndCacheDataNodes(Type rootType)
		{
			string[] callStackInfo = _TargetPath.Split('.');
			int callStackInfoCount = callStackInfo.Length;
			_DataNode = new DataNode();
			_DataNode.type = rootType;
			DataNode currentNode = _DataNode;
			string name;
			int i = 0;
			do
			{
				name = callStackInfo[i];
				DataNode dataNode = new DataNode();
				dataNode.name = name;
				// A field with the segment's name is tried first, and a property is used only when
				// no such field exists.
				dataNode.fieldInfo = currentNode.type.GetField(name);
				if (dataNode.fieldInfo == null)
				{
					dataNode.propertyInfo = currentNode.type.GetProperty(name);
					if (dataNode.propertyInfo == null)
					{
						// Clearing the head before throwing keeps later calls from reusing a
						// half-built chain.
						_DataNode = null;
						throw new UnityException("No field or property found with name " + name + " at fieldPath segment " + i + " in class " + currentNode.type.FullName);
					}
					dataNode.type = dataNode.propertyInfo.PropertyType;
					dataNode.GetValueDelegate = dataNode.GetPropertyValue;
				}
				else
				{
					dataNode.type = dataNode.fieldInfo.FieldType;
					dataNode.GetValueDelegate = dataNode.GetFieldValue;
				}
				currentNode.next = dataNode;
				currentNode = dataNode;               
                i++;
            } while (i < callStackInfoCount);
		}

		public object GetTargetValue(object model)
		{
			Type modelType = model.GetType();
			// A model whose type derives from the cached root type reuses the chain. Setting
			// TargetPath also clears it, which forces a rebuild.
			if (_DataNode==null || !_DataNode.type.IsAssignableFrom(modelType))
			{
				CollectAndCacheDataNodes(modelType);
			}
			DataNode dataNode = _DataNode;
			object target = model;
			object value = null;
            while ((dataNode = dataNode.next) != null)
            {
                // If a link part-way along the path is null, the method returns null instead of
                // reading a member of null.
                if (target == null)
                {
                    return null;
                }
                value = dataNode.GetValueDelegate(target);
                target = value;
            }
            return value;
		}

		private class DataNode
		{
			public Type type;
			public string name;
			public FieldInfo fieldInfo;
			public PropertyInfo propertyInfo;
			public Func<object, object> GetValueDelegate;
			public DataNode next;

			public object GetFieldValue(object container)
			{
				return fieldInfo.GetValue(container);
			}

			public object GetPropertyValue(object container)
			{
				return propertyInfo.GetValue(container, null);
			}
		}
	}
}
