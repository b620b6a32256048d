/*
 * Outcome of one route step, either success or one of four failure kinds, each tagged with a
 * Description attribute string from System.ComponentModel.
 */
using System.ComponentModel;

public enum RouteStepResult
{
    [Description("lbl_tooltip_route_step_result_success")]
    Success,
    [Description("lbl_tooltip_route_step_result_failed_expected_no_item")]
    FailedExpectedNoItem,
    [Description("lbl_tooltip_route_step_result_failed_expected_item")]
    FailedExpectedItem,
    [Description("lbl_tooltip_route_step_result_failed_incorrect_item")]
    FailedIncorrectItem,
    [Description("lbl_tooltip_route_step_result_failed_no_place_for_item")]
    FailedNoPlaceForItem
}
