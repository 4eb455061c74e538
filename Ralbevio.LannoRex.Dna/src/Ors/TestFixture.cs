/*
 * Builds an OrsService from a fixed string and keeps its review service client, with ID fields,
 * for use by tests.
 */
using System;
using Ralbevio.LannoRex.Dna.Ors.Services.Review;
using System.Timers;

namespace Ralbevio.LannoRex.Dna.Ors
{
    class TestFixture
    {
        public Guid mId;
        public long mReviewID;
        public ReviewSvcClient mReviewSvc;

        public TestFixture()
        {
            OrsService ors = new OrsService("hibernate");
            mReviewSvc = ors.ReviewSvc;
        }
    }
}
