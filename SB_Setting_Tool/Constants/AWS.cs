/*
 * Fixes the AWS region used to construct the S3 client.
 */
using Amazon;

namespace SB_Setting_Tool.Constants
{
    public class AWS
    {
        public static RegionEndpoint BucketRegion = RegionEndpoint.APNortheast1;
    }
}
