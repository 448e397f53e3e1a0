/*
 * Form member that adds no behavior, passing Show's data straight to the base class.
 */
using UnityEngine;
using System.Collections.Generic;

public class FormBuilding : FormManagerMember {

    public override void Show(Dictionary<string, string> data)
    {
        base.Show(data);
    }

}
