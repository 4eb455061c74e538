/*
 * Lets the review service's ReviewerInfo be stored through Dna serialization and turned back into
 * a fresh ReviewerInfo; only Email, HasViewed and Name are copied and saved, while IsOnline,
 * IsRemoved and ActivityStamp are dropped.
 */
using System;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.Ors.Services.Review;

namespace Ralbevio.LannoRex.Dna.Ors
{
	class ReviewerInfoEx : ReviewerInfo, IDnaSerializable
	{
		public ReviewerInfoEx()
		{ }

		public ReviewerInfoEx(ReviewerInfo reviewer)
		{
			Email = reviewer.Email;
			HasViewed = reviewer.HasViewed;
			Name = reviewer.Name;
		}

		public ReviewerInfo ToReviewerInfo()
		{
			var retval = new ReviewerInfo();
			retval.Email = Email;
			retval.HasViewed = HasViewed;
			retval.Name = Name;
			// The stamp is never stored, so each conversion sets it to the current time in UTC.
			retval.ActivityStamp = DateTime.Now.ToUniversalTime();
			return retval;
		}

		#region IDnaSerializable Members

		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			context.WriteData("Email", Email);
			context.WriteData("HasViewed", HasViewed);
			context.WriteData("Name", Name);
		}

		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			Email = context.ReadString("Email");
			HasViewed = context.ReadBoolean("HasViewed");
			Name = context.ReadString("Name");
		}
		#endregion
	}
}
