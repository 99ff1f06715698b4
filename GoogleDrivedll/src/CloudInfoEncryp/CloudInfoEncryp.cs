// Imported by GoogleDriveManager; it holds no types.
namespace GoogleDrivedll.CloudInfoEncryp
{
}
