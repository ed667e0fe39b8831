/*
 * Returns the first upload in the shared transfer list whose TrackingId matches. If nothing
 * matches, First throws InvalidOperationException.
 */
using System.Linq;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.Utils;

namespace com.milato.cs4outlook.Services
{
	public class TransferManagerService
	{
		public TransferUploadInfoObj GetUploadItemByTrackingId( string trackingId )
		{
			trackingId.AsRequiredAndNotEmpty( nameof(trackingId) );

			return DynamicDataModelTransferManagerList.Instance.ListOfUploads.First( upload => upload.TrackingId == trackingId );
		}
	}
}
