using UnityEngine;

/// <summary>
/// Cargo rules. An item's kind is item/30, one more from item 70 on (1..29 kind 0, 30..59 kind 1,
/// 60..69 kind 2, 70..89 kind 3, 90..119 kind 4); a ship carries the items of its type's kind.
/// </summary>
public static class Function
{
    // Only ships of type 0 have the radiation shield slot and only type 1 the refrigeration slot
    // (ShipDetail1VC), so these items lie in kinds 0 and 1. Which items of the kind need the
    // upgrade the code does not say: the last ten of each block are taken.
    public static bool IsBlockingRadiationItem(int item)
    {
        return item >= 20 && item < 30;
    }

    public static bool IsRefrigerationItem(int item)
    {
        return item >= 50 && item < 60;
    }

    public static bool IsValidShipment(int shipModel, int item)
    {
        int item_kind = item / 30;
        if (item >= 70)
            item_kind += 1;
        return item_kind == g.gl.ShipInfo[shipModel].type;
    }

    /// <summary>
    /// Tons per voyage of a long-term contract, as LongTermContractDetailVC works it out: the year's
    /// weight over the round trips a year at the kind's speed (10% margin), up to the next hundred.
    /// </summary>
    public static int OneTimeWeightByLongContract(int shipKind, int weightYear, int portTo, int portFrom)
    {
        float[] speed_by_ship_type = { 0, 21, 13, 19, 22 };

        float distance;
        if (portTo > portFrom)
            distance = g.gl.RouteDistance[portFrom, portTo];
        else
            distance = g.gl.RouteDistance[portTo, portFrom];

        float shipping_per_year = (distance * 2 / speed_by_ship_type[shipKind]) / 24 * 1.1f;
        int sail_cnt = (int)Mathf.Floor(365 / shipping_per_year);
        int expected_weight = (int)((float)weightYear / (float)sail_cnt);
        expected_weight = ((expected_weight + 100) / 100) * 100;
        return expected_weight;
    }

    // A ship with a deadline contract aboard (free operation) carries an urgent shipment.
    public static bool IsUrgentContractShip(int shipAryIdx)
    {
        for (int i = 0; i < Global.MaxShortContractNumInShip; i++)
        {
            if (g.gl.UserShip[shipAryIdx].contract_item[i] > 0 && g.gl.UserShip[shipAryIdx].contract_deadline[i] > 0)
                return true;
        }
        return false;
    }
}
