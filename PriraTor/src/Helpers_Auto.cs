/*
 * Exposes the entries of an IDictionary as read-only properties to anything that reads objects
 * through ICustomTypeDescriptor. GetProperties makes one DictionaryPropertyDescriptor per entry,
 * named by the key's ToString. Each descriptor reads the dictionary value on demand, unwraps
 * ValueWrapper and ClassifiedValue, and files the property under a category chosen by the value's
 * wrapper type. The remaining descriptor members return TypeDescriptor's defaults for this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

public sealed class ValueWrapper
{
	public object tag;

	public readonly object Value;

	public ValueWrapper(object value)
	{
		this.Value = value;
	}

	/// <summary>
	/// Category used for every entry whose value is a ValueWrapper.
	/// </summary>
	public static readonly string CategoryName = UiStrings.ajx();
}

internal sealed class DictionaryTypeDescriptor : ICustomTypeDescriptor
{
	private readonly IDictionary dictionary;

	public DictionaryTypeDescriptor(IDictionary dictionary)
	{
		this.dictionary = dictionary;
	}

	public AttributeCollection GetAttributes()
	{
		return TypeDescriptor.GetAttributes((object)this, true);
	}

	public string GetClassName()
	{
		return TypeDescriptor.GetClassName((object)this, true);
	}

	public string GetComponentName()
	{
		return TypeDescriptor.GetComponentName((object)this, true);
	}

	public TypeConverter GetConverter()
	{
		return TypeDescriptor.GetConverter((object)this, true);
	}

	public EventDescriptor GetDefaultEvent()
	{
		return TypeDescriptor.GetDefaultEvent((object)this, true);
	}

	public PropertyDescriptor GetDefaultProperty()
	{
		return null;
	}

	public object GetEditor(Type editorBaseType)
	{
		return TypeDescriptor.GetEditor((object)this, editorBaseType, true);
	}

	public EventDescriptorCollection GetEvents(Attribute[] attributes)
	{
		return TypeDescriptor.GetEvents((object)this, attributes, true);
	}

	public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		// The attributes filter is ignored, so every entry becomes a property. The list reflects
		// the keys present at call time; keys added later appear only on the next call.
		List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
		foreach (DictionaryEntry entry in this.dictionary)
		{
			properties.Add(new DictionaryPropertyDescriptor(this.dictionary, entry.Key));
		}

		return new PropertyDescriptorCollection(properties.ToArray());
	}

	public object GetPropertyOwner(PropertyDescriptor pd)
	{
		// The dictionary is reported as the owner, but GetValue ignores its component argument and
		// reads its own stored dictionary.
		return this.dictionary;
	}

	EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
	{
		return TypeDescriptor.GetEvents((object)this, true);
	}

	PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
	{
		return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);
	}

	private sealed class DictionaryPropertyDescriptor : PropertyDescriptor
	{
		private readonly IDictionary dictionary;

		private readonly object key;

		/// <summary>
		/// The key's ToString() becomes the property name, and the key object itself is kept for
		/// lookups.
		/// </summary>
		internal DictionaryPropertyDescriptor(IDictionary dictionary, object key) : base(key.ToString(), (Attribute[])null)
		{
			this.dictionary = dictionary;
			this.key = key;
		}

		public override Type PropertyType
		{
			get
			{
				// Reported as string whatever the stored value's type, while GetValue may still
				// return any object.
				return typeof(string);
			}
		}

		/// <summary>
		/// Does nothing because the property is read-only, so any edit is discarded.
		/// </summary>
		public override void SetValue(object component, object value)
		{
		}

		public override object GetValue(object component)
		{
			// Read on every call, so the current dictionary value is shown rather than a snapshot.
			object value = this.dictionary[this.key];
			ValueWrapper wrapper = value as ValueWrapper;
			if (wrapper != null)
			{
				return wrapper.Value;
			}

			// A ClassifiedValue shows its czf member, and any other value is shown as stored.
			ClassifiedValue classified = value as ClassifiedValue;
			if (classified != null)
			{
				return classified.czf;
			}

			return value;
		}

		public override bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		public override Type ComponentType
		{
			get
			{
				return null;
			}
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		public override string Category
		{
			get
			{
				// Uses the same type checks as GetValue. ValueWrapper entries go under
				// ValueWrapper.CategoryName, ClassifiedValue entries under ClassifiedValue.czg,
				// and everything else under Misc.
				object value = this.dictionary[this.key];
				if (value is ValueWrapper)
				{
					return ValueWrapper.CategoryName;
				}

				if (value is ClassifiedValue)
				{
					return ClassifiedValue.czg;
				}

				return "Misc";
			}
		}
	}
}
