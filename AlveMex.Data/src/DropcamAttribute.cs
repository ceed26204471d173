/*
 * Attribute names that mix lowercase and Pascal-case members, and ToString() keeps each spelling
 * as written.
 */
namespace AlveMex.Data
{
    public enum DropcamAttribute
    {
        is_streaming,
        snapshot_time,
        snapshot_type,
        snapshot_url,
        StreamUrl,
        AudioInputEnabled,
        PublicShareUrl,
    }
}
