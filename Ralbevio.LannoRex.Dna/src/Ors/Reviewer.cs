/*
 * Holds a reviewer's name, email and completion flag, and writes them to and reads them back from
 * a Dna serialization context under fixed keys.
 */
using Ralbevio.LannoRex.Dna.Serialization;


namespace Ralbevio.LannoRex.Dna.Ors
{
	public class Reviewer : IDnaSerializable
	{
		public Reviewer(string name, string email, bool isCompleted)
		{
			mName = name;
			mEmail = email;
			mIsCompleted = isCompleted;
		}

		//Used by Dna deserializer
		public Reviewer()
		{
		}

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		public string Email
		{
			get { return mEmail; }
			set { mEmail = value; }
		}


		public bool IsCompleted
		{
			set { mIsCompleted = value; }
			get { return mIsCompleted; }
		}

		#region IDnaSerializable Members

		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			context.WriteData("Name", mName);
			context.WriteData("Email", mEmail);
			context.WriteData("IsCompleted", mIsCompleted);
		}

		/// <summary>
		/// Load must read the same keys, with the same types, that Save writes; renaming a key in
		/// one method without the other leaves that field unset when stored data is loaded.
		/// </summary>
		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			mName = context.ReadString("Name");
			mEmail = context.ReadString("Email");
			mIsCompleted = context.ReadBoolean("IsCompleted");
		}
		#endregion

		private string mName;
		private string mEmail;
		private bool mIsCompleted;
	}
}
