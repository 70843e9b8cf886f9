public static class PTCloudSaveManager
{
}
