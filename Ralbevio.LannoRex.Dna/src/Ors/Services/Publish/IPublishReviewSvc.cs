using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace Ralbevio.LannoRex.Dna.Ors.Services.Publish
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "Ors.Services.Publish.IPublishReviewSvc")]
    internal interface IPublishReviewSvc
    {
        [FaultContract(typeof(OrsFault), Action = "http://tempuri.org/IPublishReviewSvc/PublishOrsFaultFault", Name = "OrsFault", Namespace = "http://schemas.datacontract.org/2004/07/Ralbevio.LannoRex.Dna.Ors.Web.Services")]
        [OperationContract(Action = "http://tempuri.org/IPublishReviewSvc/Publish", ReplyAction = "http://tempuri.org/IPublishReviewSvc/PublishResponse")]
        PublishResponse Publish(RemotePublishInfo request);

        [OperationContract(Action = "http://tempuri.org/IPublishReviewSvc/GetLastPublishedReviewNumber", ReplyAction = "http://tempuri.org/IPublishReviewSvc/GetLastPublishedReviewNumberResponse")]
        long GetLastPublishedReviewNumber();
    }
}
