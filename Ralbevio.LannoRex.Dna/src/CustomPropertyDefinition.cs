/*
 * Serves as the abstract base for typed custom properties of a project. Subclasses supply the
 * default value, the value type, validation, ordering and text conversion of values, while this
 * base holds the name and id and saves them. Saving writes the id pair and the name, then a nested
 * Settings item whose content comes from the subclass's SaveCore. Loading reads these back in the
 * same order, maps the stored id through the project's id provider, and reads Settings only when
 * it is the next item.
 */
using System;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna
{
	public abstract class CustomPropertyDefinition : ProjectItem, IDnaSerializable, ICustomPropertyInfo
	{
		protected CustomPropertyDefinition(Project project, bool creatingNew) : base(project)
		{
			if (project == null) throw new ArgumentNullException("project");

			// Only a new definition takes a fresh id here; a definition being loaded gets its id
			// in Load instead.
			if (creatingNew) SetNewId(project.IdProvider);
		}

		[FacadeAccess(FacadeAccess.Both, typeof(CustomPropertyDefinitionPropertyActions), "Name")]
		public string Name
		{
			get { return mName; }
			internal set
			{
				if (value != mName)
				{
					mName = value;
					OnPropertyChanged("Name");
				}
			}
		}
		string mName;

		public abstract object DefaultValue { get; }
		public abstract CustomPropertyType PropertyType { get; }
		public abstract System.Type PropertyValueType { get; }
		internal abstract string ValidateValue(object value);
		public abstract int CompareValues(object value1, object value2);
		public abstract string SerializeValue(object value);
		public abstract object DeserializeValue(string serializedValue);

		public override string IdType
		{
			get { return "PRC"; }
		}

		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			context.WriteData("Id", IdPair);
			context.WriteData("Name", mName);
			context.WriteItem("Settings", new PropertySettingsSerializer(this));
		}

		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			SetSpecificId(context.ReadMappedId("Id", Project.IdProvider).Value);
			mName = context.ReadString("Name");
			if (context.NextItem() == "Settings") context.ReadItem(new PropertySettingsSerializer(this));
			// The empty name raises one change notice for every property, because Load sets the
			// fields directly and raises no notice per property.
			OnPropertyChanged(string.Empty);
		}

		internal virtual void SaveCore(IDnaSerializationContext context)
		{
		}

		internal virtual void LoadCore(IDnaDeserializationContext context)
		{
		}

		private class PropertySettingsSerializer : IDnaSerializable
		{
			private CustomPropertyDefinition mProperty;

			public PropertySettingsSerializer(CustomPropertyDefinition property)
			{
				mProperty = property;
			}

			public void Save(IDnaSerializationContext context)
			{
				mProperty.SaveCore(context);
			}

			public void Load(IDnaDeserializationContext context)
			{
				mProperty.LoadCore(context);
			}
		}
	}
}
