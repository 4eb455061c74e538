/*
 * Holds one requirement: its text fields, the three rank inputs, its dates, its category and its
 * custom property values. Each setter raises a change notification, and Priority, Effort and Risk
 * also raise one for Rank, which is derived from the project's weights each time it is read.
 * Status is worked out again whenever IsDefined changes or the data is loaded. The category and
 * each custom value are kept through reference objects registered with the project's
 * ReferenceManager, which can unlink them when their target leaves the project and relink them
 * later. Save and Load write and read these fields by name, with custom values nested as items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Represents a user-defined requirement.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("{IdPair}: {Name}")]
	[BindingFacade(true)]
	public class Requirement : ProjectItem, IDnaSerializable, IRequirementInfo
	{
		private string mName;
		private string mDescription;
		private RequirementType mRequirementType;
		private RequirementRank mPriority;
		private RequirementRank mEffort;
		private RequirementRank mRisk;
		/// <summary>
		/// Starts at -1 and is only saved and loaded here.
		/// </summary>
		private long mLastDefinedRevisionId = -1;

		/// <summary>
		/// Keyed by custom property definition id and created on first use, so null and empty both
		/// mean that every custom property has its default value.
		/// </summary>
		private Dictionary<long, CustomPropertyDefinitionReference> mCustomPropertyValues;
		private DateTimeOffset mDateCreated;
		private DateTimeOffset mDateLastModified;
		private bool mIsDefined;
		/// <summary>
		/// Null means no category is set; the Category getter turns a reference whose target is
		/// gone into the project's root category.
		/// </summary>
		private CategoryReference mCategory;

		private RequirementStatus mStatus;

		internal Requirement(Project project, bool creatingNew)
			: base(project)
		{
			// Only a brand-new requirement gets an id, a High priority and creation and
			// modification times; an instance made for loading gets these from Load.
			if(creatingNew)
			{
				SetNewId(project.IdProvider);
				mPriority = RequirementRank.High;
				mDateCreated = DateTimeOffset.Now;
				mDateLastModified = mDateCreated;
			}
		}

		/// <inheritdoc/>
		public sealed override string IdType
		{
			get { return "REQ"; }
		}

		/// <summary>
		/// Gets or sets the name of the requirement.
		/// </summary>
		/// <value>A string containing a requirement's name.</value>
		[FacadeAccess(
			FacadeAccess.Both,
			typeof(Actions.RequirementPropertyActions),
			"Name"
		)]
		public string Name
		{
			get
			{
				return mName;
			}

			internal set
			{
				if (value != mName)
				{
					mName = value;
					OnPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// Gets or sets the description of the requirement.
		/// </summary>
		/// <value>A string containing a requirement's description.</value>
		[FacadeAccess(
			FacadeAccess.Both,
			typeof(Actions.RequirementPropertyActions),
			"Description"
		)]
		public string Description
		{
			get { return mDescription; }

			internal set
			{
				if (value != mDescription)
				{
					mDescription = value;
					OnPropertyChanged("Description");
				}
			}
		}

		/// <summary>
		/// Gets or sets the type of the requirement.
		/// </summary>
		/// <value>A <see cref="RequirementType"/> object containing a requirement's type.</value>
		[FacadeAccess(
			FacadeAccess.Both,
			typeof(Actions.RequirementPropertyActions),
			"Type"
		)]
		public RequirementType RequirementType
		{
			get { return mRequirementType; }

			internal set
			{
				if (value != mRequirementType)
				{
					mRequirementType = value;
					OnPropertyChanged("RequirementType");
				}
			}
		}

		/// <summary>
		/// Gets or sets the priority of the requirement.
		/// </summary>
		/// <value>A <see cref="RequirementRank"/> object containing a requirement's priority.</value>
		[FacadeAccess(
			FacadeAccess.Both,
			typeof(Actions.RequirementPropertyActions),
			"Priority"
		)]
		public RequirementRank Priority
		{
			get { return mPriority; }

			internal set
			{
				if (value != mPriority)
				{
					mPriority = value;
					OnPropertyChanged("Priority");
					// Rank depends on Priority, so bindings to Rank are told to refresh as well.
					OnPropertyChanged("Rank");
				}
			}
		}

		/// <summary>
		/// Gets or sets the effort of the requirement.
		/// </summary>
		/// <value>A <see cref="RequirementRank"/> object containing a requirement's effort.</value>
		[FacadeAccess(
			FacadeAccess.Both,
			typeof(Actions.RequirementPropertyActions),
			"Effort"
		)]
		public RequirementRank Effort
		{
			get { return mEffort; }

			internal set
			{
				if (value != mEffort)
				{
					mEffort = value;
					OnPropertyChanged("Effort");
					OnPropertyChanged("Rank");
				}
			}
		}

		/// <summary>
		/// Gets or sets the Risk of the requirement.
		/// </summary>
		/// <value>A <see cref="RequirementRank"/> object containing a requirement's Risk.</value>
		[FacadeAccess(
			FacadeAccess.Both,
			typeof(Actions.RequirementPropertyActions),
			"Risk"
		)]
		public RequirementRank Risk
		{
			get { return mRisk; }

			internal set
			{
				if (value != mRisk)
				{
					mRisk = value;
					OnPropertyChanged("Risk");
					OnPropertyChanged("Rank");
				}
			}
		}

		/// <summary>
		/// Gets the requirement's rank which represents the result of the project's rank weights
		/// applied on the requirement's rank properties.
		/// </summary>
		public double Rank
		{
			get
			{
				// A requirement that is not in the project's requirement collection, such as one
				// that has been removed, ranks 0.
				if (this.Project.Requirements.ContainsId(Id))
				{
					return CalculateRank(this.Project, Priority, Effort, Risk);
				}
				else
				{
					return 0;
				}
			}
		}

		internal static double CalculateRank(Project project, RequirementRank priority,
			RequirementRank effort, RequirementRank risk)
		{
			double prioWeight = project.PriorityWeight;
			double effortWeight = project.EffortWeight;
			double riskWeight = project.RiskWeight;

			// When the weights sum to zero or less the rank is 0, so the division below never runs
			// with a zero divisor.
			double sum = prioWeight + effortWeight + riskWeight;

			if (sum > 0)
			{
				// Each term equals its full weight in the best case: High priority scores 3/3 of
				// its weight, Low effort scores its whole weight and High effort a third, and risk
				// is squared so Low scores its whole weight, Medium a quarter and High a ninth.
				double prio = getRankValue(priority) / 3 * prioWeight;
				double eff = effortWeight / getRankValue(effort);
				double riskValue = 1 / getRankValue(risk);
				riskValue = (riskValue * riskValue) * riskWeight;

				// Dividing by the weight sum and multiplying by 100 puts the result on a scale
				// whose top is 100. Example with weights 1, 1, 1 and High priority, Medium effort,
				// Low risk: 1 + 0.5 + 1 = 2.5, times 100/3, gives about 83.3.
				return (prio + eff + riskValue) * (100.0 / (sum));
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Gets the <see cref="DateTimeOffset">date</see> that the requirement was created.
		/// </summary>
		/// <value>A <see cref="DateTimeOffset"/> object containing the moment in time the
		/// requirement was created.</value>
		public DateTimeOffset DateCreated
		{
			get { return mDateCreated; }

			internal set
			{
				if (value != mDateCreated)
				{
					mDateCreated = value;
					OnPropertyChanged("DateCreated");
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="DateTimeOffset">date</see> that the requirement was last modified.
		/// </summary>
		/// <value>A <see cref="DateTimeOffset"/> object containing the moment in time the
		/// requirement was last modified.</value>
		public DateTimeOffset DateLastModified
		{
			get { return mDateLastModified; }

			internal set
			{
				if (value != mDateLastModified)
				{
					mDateLastModified = value;
					OnPropertyChanged("DateLastModified");
				}
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="Boolean">value</see> representing whether this requirement is defined.
		/// </summary>
		/// <value>A <see cref="Boolean"/> value indicating whether or not this requirement is defined.</value>
		[FacadeAccess(
			FacadeAccess.Both,
			typeof(Actions.RequirementPropertyActions),
			"IsDefined"
		)]
		public bool IsDefined
		{
			get { return mIsDefined; }

			internal set
			{
				// Unlike the other setters this one always raises its notification and
				// recalculates the status, even when the value does not change.
				mIsDefined = value;
				OnPropertyChanged("IsDefined");

				ResetStatus();
			}
		}

		/// <summary>
		/// Gets or sets the category this requirement is placed in.
		/// </summary>
		/// <value>
		///   <para>A <see cref="Category"/> object containing the requirement's category, or null
		///   if the requirement is not placed inside any particular category.</para>
		/// </value>
		[FacadeAccess(
			FacadeAccess.Indirect,
			typeof(Actions.RequirementPropertyActions),
			"Category"
		)]
		public Category Category
		{
			get
			{
				return ((mCategory != null) ? mCategory.GetTargetInternal(Project) : null);
			}

			set
			{
				// oldValue comes from the getter, so it is the root category when the stored
				// reference points at a category that no longer exists.
				Category oldValue = this.Category;

				if(oldValue != value)
				{
					if (mCategory != null)
					{
						// The old reference is unregistered before the new one is registered, so
						// the ReferenceManager only ever tracks the reference this requirement
						// currently holds.
						this.Project.ReferenceManager.UnregisterReference(mCategory);
					}

					if(value != null)
					{
						mCategory = new CategoryReference(this, value.Id);
						this.Project.ReferenceManager.RegisterReference(mCategory);
					}
					else
					{
						mCategory = null;
					}
					
					OnPropertyChanged("Category");
				}
			}
		}

		ICategoryInfo IRequirementInfo.Category
		{
			get { return this.Category; }
		}

		/// <summary>
		/// Gets the current status of the requirement.
		/// </summary>
		public RequirementStatus Status
		{
			get { return mStatus; }
		}

		/// <summary>
		/// Returns the category chain for this requirement.
		/// </summary>
		/// <returns>An array of category objects that are ancestors of this requirement's category.</returns>
		public Category[] GetCategoryChain()
		{
			return Category.GetCategoryChain(this.Category);
		}

		internal void ResetStatus()
		{
			RequirementStatus oldStatus = mStatus;
			// The section search is passed as a lambda so it runs only when IsDefined is false.
			RequirementStatus newStatus = CalculateStatus(IsDefined,
					() =>
					{
						foreach(var section in Project.Sections)
						{
							if (section.DefinedRequirements.Contains(this))
							{
								return true;
							}
						}

						return false;
					}
				);

			if (newStatus != oldStatus)
			{
				mStatus = newStatus;
				OnPropertyChanged("Status");
			}
		}

		internal static RequirementStatus CalculateStatus(bool isDefined, Func<bool> isLinkedToSectionEvaluator)
		{
			// IsDefined takes precedence: a defined requirement is Completed whether or not any
			// section lists it; otherwise being in some section's DefinedRequirements gives
			// Defined, and anything else is Backlog.
			if (isDefined)
			{
				return RequirementStatus.Completed;
			}
			else if (isLinkedToSectionEvaluator())
			{
				return RequirementStatus.Defined;
			}
			else
			{
				return RequirementStatus.Backlog;
			}
		}

		bool IRequirementInfo.HasCustomProperty(ICustomPropertyInfo property)
		{
			if(property == null)
			{
				throw new ArgumentNullException("property");
			}
			else if(!this.Project.CustomPropertyDefinitions.ContainsId(property.Id) 
				|| !ReferenceEquals(property.Project, this.Project))
			{
				throw new ArgumentException(Properties.Resources.ArgumentException_InvalidCustomProperty, "property");
			}

			if(mCustomPropertyValues != null  && mCustomPropertyValues.ContainsKey(property.Id))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		object IRequirementInfo.GetCustomProperty(ICustomPropertyInfo property)
		{
			if(property == null)
			{
				throw new ArgumentNullException("property");
			}
			else if(!this.Project.CustomPropertyDefinitions.ContainsId(property.Id) 
				|| !ReferenceEquals(property.Project, this.Project))
			{
				throw new ArgumentException(Properties.Resources.ArgumentException_InvalidCustomProperty, "property");
			}

			CustomPropertyDefinitionReference valueRefs;
			if(mCustomPropertyValues != null && mCustomPropertyValues.TryGetValue(property.Id, out valueRefs))
			{
				return valueRefs.GetValue(Project);
			}
			else
			{
				// With no stored value the definition's current default is returned, so a later
				// change to the default shows up here at once.
				return property.DefaultValue;
			}
		}

		/// <summary>
		/// Determines whether the specified <see cref="CustomPropertyDefinition">custom property</see> has a value
		/// for this requirement.
		/// </summary>
		/// <param name="property">The requirement's <see cref="CustomPropertyDefinition">property definition</see> to check
		/// for the presence of a value.</param>
		/// <returns><c>true</c>, if the custom property has a value for this requirement, otherwise <c>false</c>.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="property"/> is a null reference.</exception>
		/// <exception cref="ArgumentException">The custom property definition belongs to a
		/// different project than the requirement belongs to.</exception>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public bool HasCustomProperty(CustomPropertyDefinition property)
		{
			return ((IRequirementInfo) this).HasCustomProperty(property);
		}

		/// <summary>
		/// Returns the value of the specified <see cref="CustomPropertyDefinition">custom property</see>.
		/// </summary>
		/// <param name="property">The property to retrieve the value of.</param>
		/// <returns>The value of the <see cref="CustomPropertyDefinition"/>.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="property"/> is a null reference.</exception>
		/// <exception cref="ArgumentException">The custom property definition belongs to a
		/// different project than the requirement.</exception>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public object GetCustomProperty(CustomPropertyDefinition property)
		{
			return ((IRequirementInfo) this).GetCustomProperty(property);
		}

		internal void SetCustomProperty(CustomPropertyDefinition property, object value)
		{
			if (property == null)
			{
				throw new ArgumentNullException("property");
			}
			else if (!this.Project.CustomPropertyDefinitions.ContainsId(property.Id) ||
						!ReferenceEquals(property.Project, this.Project))
			{
				throw new ArgumentException(Properties.Resources.ArgumentException_InvalidCustomProperty, "property");
			}

			// ValidateValue returns null for an acceptable value and an error message otherwise;
			// that message becomes the ArgumentException text.
			string errorMessage = property.ValidateValue(value);
			if(errorMessage == null)
			{
				// The comparison is against the effective value, default included, so setting a
				// value equal to the default on a requirement with no stored value stores nothing
				// and raises no event.
				if(property.CompareValues(GetCustomProperty(property), value) == 0)
				{
					return;
				}

				if(mCustomPropertyValues == null)
				{
					mCustomPropertyValues = new Dictionary<long, CustomPropertyDefinitionReference>();
				}

				CustomPropertyDefinitionReference valueRefs;
				// Each definition gets one reference, created and registered the first time a
				// value is set, and reused when the value changes later.
				if(!mCustomPropertyValues.TryGetValue(property.Id, out valueRefs))
				{
					valueRefs = new CustomPropertyDefinitionReference(this, property.Id);
					Project.ReferenceManager.RegisterReference(valueRefs);
					mCustomPropertyValues[property.Id] = valueRefs;
				}
				
				valueRefs.SetValue(value);

				OnCustomPropertyChanged(new CustomPropertyChangedEventArgs(property));
			}
			else
			{
				throw new ArgumentException(errorMessage, "value");
			}
		}

		internal void ClearCustomProperty(CustomPropertyDefinition property)
		{
			if(property == null)
			{
				throw new ArgumentNullException("property");
			}
			else if(!this.Project.CustomPropertyDefinitions.ContainsId(property.Id) || 
				!ReferenceEquals(property.Project, this.Project))
			{
				throw new ArgumentException(Properties.Resources.ArgumentException_InvalidCustomProperty, "property");
			}

			if(mCustomPropertyValues != null)
			{
				CustomPropertyDefinitionReference oldObjReference;
				// Removing the stored value makes the property fall back to its default; when no
				// value is stored this method does nothing and raises no event.
				if(mCustomPropertyValues.TryGetValue(property.Id, out oldObjReference))
				{
					mCustomPropertyValues.Remove(property.Id);
					this.Project.ReferenceManager.UnregisterReference(oldObjReference);
					OnCustomPropertyChanged(new CustomPropertyChangedEventArgs(property));
				}
			}
		}

		internal void HandleCustomPropertyDefaultChanged(CustomPropertyDefinition property)
		{
			// Only requirements without their own stored value show the default, so only they
			// report a change.
			if(mCustomPropertyValues == null || !mCustomPropertyValues.ContainsKey(property.Id))
			{
				OnCustomPropertyChanged(new CustomPropertyChangedEventArgs(property));
			}
		}

		internal void UpdateRank()
		{
			// Rank is calculated when read, so raising the notification is enough for readers to
			// get the new value.
			OnPropertyChanged("Rank");
		}

		private static double getRankValue(RequirementRank rank)
		{
			switch (rank)
			{
				case RequirementRank.High:
					return 3;

				case RequirementRank.Medium:
						return 2;

				// Low and any other value count as 1.
				default:
					return 1;
			}
		}

		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			context.WriteData("Id", IdPair);
			context.WriteData("Name", mName);
			context.WriteData("Description", mDescription);
			// Enum values are written as their names, which Load reads back with Enum.Parse.
			context.WriteData("RequirementType", this.RequirementType.ToString());
			context.WriteData("Priority", this.Priority.ToString());
			context.WriteData("Effort", this.Effort.ToString());
			context.WriteData("Risk", this.Risk.ToString());
			context.WriteData("LastDefinedRevisionId", mLastDefinedRevisionId);
			context.WriteData("DateCreated", mDateCreated);
			context.WriteData("DateLastModified", mDateLastModified);
			context.WriteData("IsDefined", mIsDefined);

			// Category goes through the getter, so a reference whose target is missing is saved as
			// the root category's id.
			if(Category != null)
			{
				context.WriteData("Category", Category.IdPair);
			}

			context.WriteItem("CustomPropertyValues", new CustomPropertyValueCollectionSerializer(this));
		}

		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			// Stored ids are passed through ReadMappedId with the project's IdProvider before use,
			// so loaded ids are the mapped values, not necessarily those in the data.
			SetSpecificId(context.ReadMappedId("Id", Project.IdProvider).Value);
			mName = context.ReadString("Name");
			mDescription = context.ReadString("Description");
			mRequirementType =
				  (RequirementType) Enum.Parse(typeof(RequirementType), context.ReadString("RequirementType"));

			// Priority, Effort and Risk are optional in the data; when one is absent the field
			// keeps the value it already had.
			string priority = context.ReadString("Priority");
			if (priority != null)
			{
				 mPriority = (RequirementRank)Enum.Parse(typeof(RequirementRank), priority);
			}

			string effort = context.ReadString("Effort");
			if (effort != null)
			{
				mEffort = (RequirementRank)Enum.Parse(typeof(RequirementRank), effort);
			}

			string risk = context.ReadString("Risk");
			if (risk != null)
			{
				mRisk = (RequirementRank)Enum.Parse(typeof(RequirementRank), risk);
			}

			mLastDefinedRevisionId = context.ReadInt64("LastDefinedRevisionId");
			mDateCreated = context.ReadDateTimeOffset("DateCreated");

			// Data without a modification time uses the creation time.
			if (context.HasData("DateLastModified"))
			{
				mDateLastModified = context.ReadDateTimeOffset("DateLastModified");
			}
			else
			{
				mDateLastModified = mDateCreated;
			}

			mIsDefined = context.ReadBoolean("IsDefined");

			// Through the setter this unregisters any reference already held; the new one is then
			// built straight from the stored id, so the category object itself does not have to be
			// found yet.
			this.Category = null;
			IdPair catId;
			if (context.HasData("Category"))
			{
				catId = context.ReadMappedId("Category", Project.IdProvider);
				mCategory = new CategoryReference(this, catId.Value);
				Project.ReferenceManager.RegisterReference(mCategory);
			}

			// An empty property name tells WPF-style listeners that every property may have
			// changed.
			OnPropertyChanged(string.Empty);

			ResetStatus();

			if (mCustomPropertyValues != null)
			{
				// Earlier values are dropped so only the loaded ones remain; item names other than
				// CustomPropertyValues are skipped.
				foreach (var oldRef in mCustomPropertyValues.Values)
				{
					Project.ReferenceManager.UnregisterReference(oldRef);
				}
				mCustomPropertyValues.Clear();
			}

			string item;
			while ((item = context.NextItem()) != null)
			{
				switch (item)
				{
					case "CustomPropertyValues":
						context.ReadItem(new CustomPropertyValueCollectionSerializer(this));
						break;
				}
			}

			// A null property in the event data signals that any custom property may have changed.
			OnCustomPropertyChanged(new CustomPropertyChangedEventArgs(null));
		}

		/// <summary>
		/// Raises the <see cref="CustomPropertyChanged"/> event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnCustomPropertyChanged(CustomPropertyChangedEventArgs e)
		{
			// The delegate is read into a local once, so a handler removed between the null check
			// and the call cannot cause a null invocation.
			EventHandler<CustomPropertyChangedEventArgs> handler = CustomPropertyChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Occurs when the value of a custom property of the requirement changes.
		/// </summary>
		public event EventHandler<CustomPropertyChangedEventArgs> CustomPropertyChanged;

		/// <summary>
		/// Keeps one custom value and ties it to its definition id, so the ReferenceManager can
		/// drop the value when the definition leaves the project and put it back when it returns.
		/// </summary>
		private class CustomPropertyDefinitionReference 
			: ProjectReference<Requirement, CustomPropertyDefinition>
		{
			private long mId;
			private object mValue;
			private bool mValueNeedsDeserialization;

			public CustomPropertyDefinitionReference(Requirement owner, long id)
				: base(owner)
			{
				mId = id;
			}

			/// <summary>
			/// A loaded value stays a string until GetValue first finds the definition in the
			/// project and converts it with DeserializeValue.
			/// </summary>
			public CustomPropertyDefinitionReference(Requirement owner, long id, string serializedValue)
				: this(owner, id)
			{
				mValue = serializedValue;
				mValueNeedsDeserialization = true;
			}

			public object GetValue(Project project)
			{
				if(mValueNeedsDeserialization)
				{
					CustomPropertyDefinition customProp = GetTarget(project);
					if(customProp != null)
					{
						mValue = customProp.DeserializeValue((string) mValue);
						mValueNeedsDeserialization = false;
					}
					else
					{
						// A value still in string form cannot be read while its definition is
						// missing from the project.
						throw new InvalidOperationException(Properties.Resources.InvalidDataException_CannotRetrievePropertyValue);
					}
				}

				return mValue;
			}

			public void SetValue(object newValue)
			{
				mValue = newValue;
			}

			public override CustomPropertyDefinition GetTarget(Project project)
			{
				if(project == null)
				{
					throw new ArgumentNullException("project");
				}

				CustomPropertyDefinition rVal;
				if (project.CustomPropertyDefinitions.TryGetById(mId, out rVal))
				{
					return rVal;
				}
				else
				{
					return null;
				}
			}

			protected override void UnlinkCore(Project project, CustomPropertyDefinition target)
			{
				// Unlinking removes only the dictionary entry; this object keeps the value so
				// RelinkCore can add it back under the same id.
				Owner.mCustomPropertyValues.Remove(mId);
			}

			protected override void RelinkCore(Project project)
			{
				if(Owner.mCustomPropertyValues == null)
				{
					Owner.mCustomPropertyValues = new Dictionary<long, CustomPropertyDefinitionReference>();
				}

				// Dictionary.Add throws if the owner already has a value for this id again.
				Owner.mCustomPropertyValues.Add(mId, this);
			}
		}

		// Serializes a collection of custom property value objects
		private class CustomPropertyValueCollectionSerializer : IDnaSerializable
		{
			private Requirement mOwner;

			public CustomPropertyValueCollectionSerializer(Requirement owner)
			{
				mOwner = owner;
			}

			public void Save(IDnaSerializationContext context)
			{
				// Writes one Property item per stored value; nothing is written when no value was
				// ever set, nor for a value pasted from another project that has no definition here.
				if(mOwner.mCustomPropertyValues != null)
				{
					foreach(var refs in mOwner.mCustomPropertyValues.Values)
					{
						if (refs.GetTarget(mOwner.Project) != null)
							context.WriteItem("Property", new CustomPropertyValueSerializer(mOwner, refs));
					}
				}
			}

			public void Load(IDnaDeserializationContext context)
			{
				// Definition ids keep their saved number while the values are read only when the data
				// comes from this project, so its values land on its own definitions; values from
				// another project get fresh ids that match no definition here.
				if (context.ProjectId == mOwner.Project.Id)
					context.MappingId += context_MappingId;

				// Reads items for as long as the next item is named Property; Add throws if the
				// same definition id appears twice.
				while (context.NextItem() == "Property")
				{
					CustomPropertyValueSerializer customProp = new CustomPropertyValueSerializer(mOwner, null);
					context.ReadItem(customProp);

					if (mOwner.mCustomPropertyValues == null)
					{
						mOwner.mCustomPropertyValues = new Dictionary<long, CustomPropertyDefinitionReference>();
					}

					mOwner.Project.ReferenceManager.RegisterReference(customProp.Value);
					mOwner.mCustomPropertyValues.Add(customProp.Id, customProp.Value);
				}

				context.MappingId -= context_MappingId;
			}

			void context_MappingId(object sender, MappingIdEventArgs e)
			{
				e.NewId = e.OriginalIdPair.Value;
				e.Handled = true;
			}
		}

		private class CustomPropertyValueSerializer : IDnaSerializable
		{
			private Requirement mOwner;
			public CustomPropertyDefinitionReference Value;
			public long Id;

			public CustomPropertyValueSerializer(Requirement owner, CustomPropertyDefinitionReference value)
			{
				mOwner = owner;
				Value = value;
			}

			public void Save(IDnaSerializationContext context)
			{
				// The definition's IdPair is written rather than the bare id, and the value passes
				// through the definition's SerializeValue.
				CustomPropertyDefinition targetDef = Value.GetTarget(mOwner.Project);
				context.WriteData("Id", targetDef.IdPair);
				context.WriteData("Value", targetDef.SerializeValue(Value.GetValue(mOwner.Project)));
			}

			public void Load(IDnaDeserializationContext context)
			{
				IdPair id = context.ReadMappedId("Id", mOwner.Project.IdProvider);
				string strValue = context.ReadString("Value");
				Id = id.Value;

				// The string is kept unconverted; it is turned into a value the first time
				// GetValue is called.
				Value = new CustomPropertyDefinitionReference(mOwner, Id, strValue);
			}
		}

		private class CategoryReference : ProjectReference<Requirement, Category>
		{
			private long mId;

			public CategoryReference(Requirement owner, long id)
				: base(owner)
			{
				mId = id;
			}

			public override Category GetTarget(Project project)
			{
				if (project == null)
				{
					throw new ArgumentNullException("project");
				}

				Category retVal;
				// TryGetById leaves retVal null when no such category exists, so a missing target
				// returns null.
				project.Categories.TryGetById(mId, out retVal);
				return retVal;
			}

			internal Category GetTargetInternal(Project project)
			{
				Category retVal = GetTarget(project);
				if (retVal != null)
				{
					return retVal;
				}
				else
				{
					// A requirement whose category is gone is shown as being in the root category.
					return project.RootCategory;
				}
			}

			protected override void UnlinkCore(Project project, Category target)
			{
				// Unlinking clears the owner's category, so the getter returns null until
				// RelinkCore puts this reference back.
				Owner.mCategory = null;
			}

			protected override void RelinkCore(Project project)
			{
				Owner.mCategory = this;
			}
		}
	}
}
