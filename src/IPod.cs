/// <summary>
/// Contract for a pod that attaches to a turret and applies upgrades.
/// </summary>
internal interface IPod
{
    void AttachMeTo(BaseTurret thisGuy);
    void ApplyUpgrades();
}
