/*
 * A person invited to review, stored as an item of the project and written to and read from the
 * project file through IDnaSerializable under the keys Id, Name and Email.
 */
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Ors
{
	public class OrsInvitee : ProjectItem, IDnaSerializable
	{
		public OrsInvitee( Project project, bool creatingNew )
			: base( project )
		{
			// Only new invitees get a fresh id here, and loaded ones receive theirs in Load.
			if (creatingNew)
			{
				SetNewId( project.IdProvider );
			}
		}

		private string mName;
		public string Name
		{
			get { return mName; }
			set
			{
				if (value != mName)
				{
					mName = value;
					OnPropertyChanged( "Name" );
				}
			}
		}

		private string mEmail;
		public string Email
		{
			get { return mEmail; }
			set
			{
				if (value != mEmail)
				{
					mEmail = value;
					OnPropertyChanged( "Email" );
				}
			}
		}

		public override string IdType
		{
			get { return "IVT"; }
		}

		#region IDnaSerializable Members

		void IDnaSerializable.Save( IDnaSerializationContext context )
		{
			context.WriteData( "Id", IdPair );
			context.WriteData( "Name", mName );
			context.WriteData( "Email", mEmail );
		}

		void IDnaSerializable.Load( IDnaDeserializationContext context )
		{
			// Fields are assigned directly, so loading raises no PropertyChanged events.
			SetSpecificId( context.ReadMappedId( "Id", Project.IdProvider ).Value );
			mName = context.ReadString( "Name" );
			mEmail = context.ReadString( "Email" );
		}

		#endregion
	}
}
