namespace EvtaBex.Resx {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    public class ScreenNameResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ScreenNameResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EvtaBex.Resx.ScreenNameResources", typeof(ScreenNameResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string a_new_watch_was_found {
            get {
                return ResourceManager.GetString("a_new_watch_was_found", resourceCulture);
            }
        }
        
        public static string a_phone_can_be_paired_with_multiple_watches {
            get {
                return ResourceManager.GetString("a_phone_can_be_paired_with_multiple_watches", resourceCulture);
            }
        }
        
        public static string about_renlelor {
            get {
                return ResourceManager.GetString("about_renlelor", resourceCulture);
            }
        }
        
        public static string about_setting_of_location_service {
            get {
                return ResourceManager.GetString("about_setting_of_location_service", resourceCulture);
            }
        }
        
        public static string accurate_time_logs {
            get {
                return ResourceManager.GetString("accurate_time_logs", resourceCulture);
            }
        }
        
        public static string accurate_time_system {
            get {
                return ResourceManager.GetString("accurate_time_system", resourceCulture);
            }
        }
        
        public static string activate_bluetooth_for_the_device {
            get {
                return ResourceManager.GetString("activate_bluetooth_for_the_device", resourceCulture);
            }
        }
        
        public static string activate_bluetooth_from_the_setting {
            get {
                return ResourceManager.GetString("activate_bluetooth_from_the_setting", resourceCulture);
            }
        }
        
        public static string activate_location_for_the_device {
            get {
                return ResourceManager.GetString("activate_location_for_the_device", resourceCulture);
            }
        }
        
        public static string adjusting_the_home_positions {
            get {
                return ResourceManager.GetString("adjusting_the_home_positions", resourceCulture);
            }
        }
        
        public static string after {
            get {
                return ResourceManager.GetString("after", resourceCulture);
            }
        }
        
        public static string after_using_the_button {
            get {
                return ResourceManager.GetString("after_using_the_button", resourceCulture);
            }
        }
        
        public static string agree {
            get {
                return ResourceManager.GetString("agree", resourceCulture);
            }
        }
        
        public static string agree_and_continue {
            get {
                return ResourceManager.GetString("agree_and_continue", resourceCulture);
            }
        }
        
        public static string agree_and_execute {
            get {
                return ResourceManager.GetString("agree_and_execute", resourceCulture);
            }
        }
        
        public static string agree_to_all {
            get {
                return ResourceManager.GetString("agree_to_all", resourceCulture);
            }
        }
        
        public static string agree_to_all_and_continue {
            get {
                return ResourceManager.GetString("agree_to_all_and_continue", resourceCulture);
            }
        }
        
        public static string all_needles_will_stop_for_about__two_minutes {
            get {
                return ResourceManager.GetString("all_needles_will_stop_for_about__two_minutes", resourceCulture);
            }
        }
        
        public static string also_when_you_remove_the_watch {
            get {
                return ResourceManager.GetString("also_when_you_remove_the_watch", resourceCulture);
            }
        }
        
        public static string alternative_future {
            get {
                return ResourceManager.GetString("alternative_future", resourceCulture);
            }
        }
        
        public static string app {
            get {
                return ResourceManager.GetString("app", resourceCulture);
            }
        }
        
        public static string app_is_connected {
            get {
                return ResourceManager.GetString("app_is_connected", resourceCulture);
            }
        }
        
        public static string app_is_not_allowed {
            get {
                return ResourceManager.GetString("app_is_not_allowed", resourceCulture);
            }
        }
        
        public static string app_is_unable_to_connect {
            get {
                return ResourceManager.GetString("app_is_unable_to_connect", resourceCulture);
            }
        }
        
        public static string applib_please_connect_the_wtch_in_suitable_battery_temperature_condition {
            get {
                return ResourceManager.GetString("applib_please_connect_the_wtch_in_suitable_battery_temperature_condition", resourceCulture);
            }
        }
        
        public static string applib_please_connect_the_wtch_in_suitable_temperature_condition {
            get {
                return ResourceManager.GetString("applib_please_connect_the_wtch_in_suitable_temperature_condition", resourceCulture);
            }
        }
        
        public static string are_you_sure {
            get {
                return ResourceManager.GetString("are_you_sure", resourceCulture);
            }
        }
        
        public static string auto {
            get {
                return ResourceManager.GetString("auto", resourceCulture);
            }
        }
        
        public static string automatically_adjusts_your_watch {
            get {
                return ResourceManager.GetString("automatically_adjusts_your_watch", resourceCulture);
            }
        }
        
        public static string automatically_disconnects_if {
            get {
                return ResourceManager.GetString("automatically_disconnects_if", resourceCulture);
            }
        }
        
        public static string back {
            get {
                return ResourceManager.GetString("back", resourceCulture);
            }
        }
        
        public static string battery_level {
            get {
                return ResourceManager.GetString("battery_level", resourceCulture);
            }
        }
        
        public static string be_suer_to_read {
            get {
                return ResourceManager.GetString("be_suer_to_read", resourceCulture);
            }
        }
        
        public static string before {
            get {
                return ResourceManager.GetString("before", resourceCulture);
            }
        }
        
        public static string bluetooth {
            get {
                return ResourceManager.GetString("bluetooth", resourceCulture);
            }
        }
        
        public static string cancel {
            get {
                return ResourceManager.GetString("cancel", resourceCulture);
            }
        }
        
        public static string cannot_connect_to_the_server {
            get {
                return ResourceManager.GetString("cannot_connect_to_the_server", resourceCulture);
            }
        }
        
        public static string cannot_update_the_watch_software {
            get {
                return ResourceManager.GetString("cannot_update_the_watch_software", resourceCulture);
            }
        }
        
        public static string capacity {
            get {
                return ResourceManager.GetString("capacity", resourceCulture);
            }
        }
        
        public static string dordario {
            get {
                return ResourceManager.GetString("dordario", resourceCulture);
            }
        }
        
        public static string change_agreement_to_privacy_notice {
            get {
                return ResourceManager.GetString("change_agreement_to_privacy_notice", resourceCulture);
            }
        }
        
        public static string change_of_agreement_concerning_analysis_of_app_operation_status {
            get {
                return ResourceManager.GetString("change_of_agreement_concerning_analysis_of_app_operation_status", resourceCulture);
            }
        }
        
        public static string check {
            get {
                return ResourceManager.GetString("check", resourceCulture);
            }
        }
        
        public static string check_the_network_environment_and_try_again {
            get {
                return ResourceManager.GetString("check_the_network_environment_and_try_again", resourceCulture);
            }
        }
        
        public static string city_en {
            get {
                return ResourceManager.GetString("city_en", resourceCulture);
            }
        }
        
        public static string city_swapping_is_not {
            get {
                return ResourceManager.GetString("city_swapping_is_not", resourceCulture);
            }
        }
        
        public static string clear_the_pairing_information {
            get {
                return ResourceManager.GetString("clear_the_pairing_information", resourceCulture);
            }
        }
        
        public static string close {
            get {
                return ResourceManager.GetString("close", resourceCulture);
            }
        }
        
        public static string comments_and_inquiries {
            get {
                return ResourceManager.GetString("comments_and_inquiries", resourceCulture);
            }
        }
        
        public static string communications_with_the_watch_terminated {
            get {
                return ResourceManager.GetString("communications_with_the_watch_terminated", resourceCulture);
            }
        }
        
        public static string confirm_terms_of_use {
            get {
                return ResourceManager.GetString("confirm_terms_of_use", resourceCulture);
            }
        }
        
        public static string confirmation_message_of_the_casiofirm_update {
            get {
                return ResourceManager.GetString("confirmation_message_of_the_casiofirm_update", resourceCulture);
            }
        }
        
        public static string confirmation_message_of_the_map_update {
            get {
                return ResourceManager.GetString("confirmation_message_of_the_map_update", resourceCulture);
            }
        }
        
        public static string confirmation_message_of_the_sonyfirm_update {
            get {
                return ResourceManager.GetString("confirmation_message_of_the_sonyfirm_update", resourceCulture);
            }
        }
        
        public static string confirmation_message_of_the_watch_rom_update {
            get {
                return ResourceManager.GetString("confirmation_message_of_the_watch_rom_update", resourceCulture);
            }
        }
        
        public static string conncet {
            get {
                return ResourceManager.GetString("conncet", resourceCulture);
            }
        }
        
        public static string connect_to_a_different_watch {
            get {
                return ResourceManager.GetString("connect_to_a_different_watch", resourceCulture);
            }
        }
        
        public static string connect_to_new_watch {
            get {
                return ResourceManager.GetString("connect_to_new_watch", resourceCulture);
            }
        }
        
        public static string connected_watch {
            get {
                return ResourceManager.GetString("connected_watch", resourceCulture);
            }
        }
        
        public static string connection_completed {
            get {
                return ResourceManager.GetString("connection_completed", resourceCulture);
            }
        }
        
        public static string connection_logs {
            get {
                return ResourceManager.GetString("connection_logs", resourceCulture);
            }
        }
        
        public static string country_region_en {
            get {
                return ResourceManager.GetString("country_region_en", resourceCulture);
            }
        }
        
        public static string currently_the_watch_may_not_be_properly_connected {
            get {
                return ResourceManager.GetString("currently_the_watch_may_not_be_properly_connected", resourceCulture);
            }
        }
        
        public static string customers_who_do_not_agree_with_the_provision_of_functions_for_information_collection {
            get {
                return ResourceManager.GetString("customers_who_do_not_agree_with_the_provision_of_functions_for_information_collection", resourceCulture);
            }
        }
        
        public static string daily_charging_recommended {
            get {
                return ResourceManager.GetString("daily_charging_recommended", resourceCulture);
            }
        }
        
        public static string data_transfer_in_progress {
            get {
                return ResourceManager.GetString("data_transfer_in_progress", resourceCulture);
            }
        }
        
        public static string day {
            get {
                return ResourceManager.GetString("day", resourceCulture);
            }
        }
        
        public static string deactivate_the_bluetooth_connection {
            get {
                return ResourceManager.GetString("deactivate_the_bluetooth_connection", resourceCulture);
            }
        }
        
        public static string delete {
            get {
                return ResourceManager.GetString("delete", resourceCulture);
            }
        }
        
        public static string delete_and_reinstall_this_application {
            get {
                return ResourceManager.GetString("delete_and_reinstall_this_application", resourceCulture);
            }
        }
        
        public static string delete_pairing_registration {
            get {
                return ResourceManager.GetString("delete_pairing_registration", resourceCulture);
            }
        }
        
        public static string delete_pairing_registration_ask {
            get {
                return ResourceManager.GetString("delete_pairing_registration_ask", resourceCulture);
            }
        }
        
        public static string delete_the_pairing_registration_if_a_problem {
            get {
                return ResourceManager.GetString("delete_the_pairing_registration_if_a_problem", resourceCulture);
            }
        }
        
        public static string demo_mode {
            get {
                return ResourceManager.GetString("demo_mode", resourceCulture);
            }
        }
        
        public static string devices_with_built_in {
            get {
                return ResourceManager.GetString("devices_with_built_in", resourceCulture);
            }
        }
        
        public static string digital_attention {
            get {
                return ResourceManager.GetString("digital_attention", resourceCulture);
            }
        }
        
        public static string disconnect {
            get {
                return ResourceManager.GetString("disconnect", resourceCulture);
            }
        }
        
        public static string display_casiowatch_site {
            get {
                return ResourceManager.GetString("display_casiowatch_site", resourceCulture);
            }
        }
        
        public static string display_current_batterys {
            get {
                return ResourceManager.GetString("display_current_batterys", resourceCulture);
            }
        }
        
        public static string display_help_site {
            get {
                return ResourceManager.GetString("display_help_site", resourceCulture);
            }
        }
        
        public static string display_the_number {
            get {
                return ResourceManager.GetString("display_the_number", resourceCulture);
            }
        }
        
        public static string display_the_number_a {
            get {
                return ResourceManager.GetString("display_the_number_a", resourceCulture);
            }
        }
        
        public static string displays_the_amount {
            get {
                return ResourceManager.GetString("displays_the_amount", resourceCulture);
            }
        }
        
        public static string do_not_agree {
            get {
                return ResourceManager.GetString("do_not_agree", resourceCulture);
            }
        }
        
        public static string do_you_start_the_hand_postion_detection {
            get {
                return ResourceManager.GetString("do_you_start_the_hand_postion_detection", resourceCulture);
            }
        }
        
        public static string do_you_want_to_set {
            get {
                return ResourceManager.GetString("do_you_want_to_set", resourceCulture);
            }
        }
        
        public static string do_you_want_to_update {
            get {
                return ResourceManager.GetString("do_you_want_to_update", resourceCulture);
            }
        }
        
        public static string done {
            get {
                return ResourceManager.GetString("done", resourceCulture);
            }
        }
        
        public static string dst {
            get {
                return ResourceManager.GetString("dst", resourceCulture);
            }
        }
        
        public static string dst_setting_rule_format {
            get {
                return ResourceManager.GetString("dst_setting_rule_format", resourceCulture);
            }
        }
        
        public static string dump_of_time_correct_info {
            get {
                return ResourceManager.GetString("dump_of_time_correct_info", resourceCulture);
            }
        }
        
        public static string during_measurements {
            get {
                return ResourceManager.GetString("during_measurements", resourceCulture);
            }
        }
        
        public static string eco_charge {
            get {
                return ResourceManager.GetString("eco_charge", resourceCulture);
            }
        }
        
        public static string edit {
            get {
                return ResourceManager.GetString("edit", resourceCulture);
            }
        }
        
        public static string enter_using_19_or_less {
            get {
                return ResourceManager.GetString("enter_using_19_or_less", resourceCulture);
            }
        }
        
        public static string examples_of_everyday_products {
            get {
                return ResourceManager.GetString("examples_of_everyday_products", resourceCulture);
            }
        }
        
        public static string failed_to_connect {
            get {
                return ResourceManager.GetString("failed_to_connect", resourceCulture);
            }
        }
        
        public static string failed_to_update_the_data {
            get {
                return ResourceManager.GetString("failed_to_update_the_data", resourceCulture);
            }
        }
        
        public static string failed_to_update_the_time_zone_data {
            get {
                return ResourceManager.GetString("failed_to_update_the_time_zone_data", resourceCulture);
            }
        }
        
        public static string failed_to_update_watch_software {
            get {
                return ResourceManager.GetString("failed_to_update_watch_software", resourceCulture);
            }
        }
        
        public static string five_min {
            get {
                return ResourceManager.GetString("five_min", resourceCulture);
            }
        }
        
        public static string fly_down {
            get {
                return ResourceManager.GetString("fly_down", resourceCulture);
            }
        }
        
        public static string for_clocks_that_have_a_time_adjustment {
            get {
                return ResourceManager.GetString("for_clocks_that_have_a_time_adjustment", resourceCulture);
            }
        }
        
        public static string global_positioning_system {
            get {
                return ResourceManager.GetString("global_positioning_system", resourceCulture);
            }
        }
        
        public static string go_to_dordario_watch {
            get {
                return ResourceManager.GetString("go_to_dordario_watch", resourceCulture);
            }
        }
        
        public static string go_to_help_site {
            get {
                return ResourceManager.GetString("go_to_help_site", resourceCulture);
            }
        }
        
        public static string gps1_does_not_receive_position {
            get {
                return ResourceManager.GetString("gps1_does_not_receive_position", resourceCulture);
            }
        }
        
        public static string guide {
            get {
                return ResourceManager.GetString("guide", resourceCulture);
            }
        }
        
        public static string guide_24_hour_hand {
            get {
                return ResourceManager.GetString("guide_24_hour_hand", resourceCulture);
            }
        }
        
        public static string guide_a {
            get {
                return ResourceManager.GetString("guide_a", resourceCulture);
            }
        }
        
        public static string guide_adjust_the_time_using_the_watch_button_operation {
            get {
                return ResourceManager.GetString("guide_adjust_the_time_using_the_watch_button_operation", resourceCulture);
            }
        }
        
        public static string guide_connected {
            get {
                return ResourceManager.GetString("guide_connected", resourceCulture);
            }
        }
        
        public static string guide_connected_pointing_at_position_c {
            get {
                return ResourceManager.GetString("guide_connected_pointing_at_position_c", resourceCulture);
            }
        }
        
        public static string guide_connection {
            get {
                return ResourceManager.GetString("guide_connection", resourceCulture);
            }
        }
        
        public static string guide_day {
            get {
                return ResourceManager.GetString("guide_day", resourceCulture);
            }
        }
        
        public static string guide_disconnect {
            get {
                return ResourceManager.GetString("guide_disconnect", resourceCulture);
            }
        }
        
        public static string guide_display_battery_level {
            get {
                return ResourceManager.GetString("guide_display_battery_level", resourceCulture);
            }
        }
        
        public static string guide_during_reset_state_2 {
            get {
                return ResourceManager.GetString("guide_during_reset_state_2", resourceCulture);
            }
        }
        
        public static string guide_gps_time {
            get {
                return ResourceManager.GetString("guide_gps_time", resourceCulture);
            }
        }
        
        public static string guide_gps_time_position {
            get {
                return ResourceManager.GetString("guide_gps_time_position", resourceCulture);
            }
        }
        
        public static string guide_hold_0_5s {
            get {
                return ResourceManager.GetString("guide_hold_0_5s", resourceCulture);
            }
        }
        
        public static string guide_hold_0_5s_a {
            get {
                return ResourceManager.GetString("guide_hold_0_5s_a", resourceCulture);
            }
        }
        
        public static string guide_hold_1_5s_a {
            get {
                return ResourceManager.GetString("guide_hold_1_5s_a", resourceCulture);
            }
        }
        
        public static string guide_hold_1_5s_c {
            get {
                return ResourceManager.GetString("guide_hold_1_5s_c", resourceCulture);
            }
        }
        
        public static string guide_hold_2_5s {
            get {
                return ResourceManager.GetString("guide_hold_2_5s", resourceCulture);
            }
        }
        
        public static string guide_hold_2_5s_a {
            get {
                return ResourceManager.GetString("guide_hold_2_5s_a", resourceCulture);
            }
        }
        
        public static string guide_hold_3_5s {
            get {
                return ResourceManager.GetString("guide_hold_3_5s", resourceCulture);
            }
        }
        
        public static string guide_hold_3s {
            get {
                return ResourceManager.GetString("guide_hold_3s", resourceCulture);
            }
        }
        
        public static string guide_hold_4_5s_a {
            get {
                return ResourceManager.GetString("guide_hold_4_5s_a", resourceCulture);
            }
        }
        
        public static string guide_hold_5s_a {
            get {
                return ResourceManager.GetString("guide_hold_5s_a", resourceCulture);
            }
        }
        
        public static string guide_home_time_name_confirmation {
            get {
                return ResourceManager.GetString("guide_home_time_name_confirmation", resourceCulture);
            }
        }
        
        public static string guide_home_time_seconds {
            get {
                return ResourceManager.GetString("guide_home_time_seconds", resourceCulture);
            }
        }
        
        public static string guide_home_time_world_time_swapping_vertical {
            get {
                return ResourceManager.GetString("guide_home_time_world_time_swapping_vertical", resourceCulture);
            }
        }
        
        public static string guide_home_time_world_time_swapping_vertical_2 {
            get {
                return ResourceManager.GetString("guide_home_time_world_time_swapping_vertical_2", resourceCulture);
            }
        }
        
        public static string guide_mode {
            get {
                return ResourceManager.GetString("guide_mode", resourceCulture);
            }
        }
        
        public static string guide_mode_switch_2 {
            get {
                return ResourceManager.GetString("guide_mode_switch_2", resourceCulture);
            }
        }
        
        public static string guide_phone_finder {
            get {
                return ResourceManager.GetString("guide_phone_finder", resourceCulture);
            }
        }
        
        public static string guide_radio_signal {
            get {
                return ResourceManager.GetString("guide_radio_signal", resourceCulture);
            }
        }
        
        public static string guide_reset {
            get {
                return ResourceManager.GetString("guide_reset", resourceCulture);
            }
        }
        
        public static string guide_short_press {
            get {
                return ResourceManager.GetString("guide_short_press", resourceCulture);
            }
        }
        
        public static string guide_smartphone_time_position {
            get {
                return ResourceManager.GetString("guide_smartphone_time_position", resourceCulture);
            }
        }
        
        public static string guide_start_stop {
            get {
                return ResourceManager.GetString("guide_start_stop", resourceCulture);
            }
        }
        
        public static string guide_stopwatch {
            get {
                return ResourceManager.GetString("guide_stopwatch", resourceCulture);
            }
        }
        
        public static string guide_stopwatch_hours_minutes {
            get {
                return ResourceManager.GetString("guide_stopwatch_hours_minutes", resourceCulture);
            }
        }
        
        public static string guide_stopwatch_mode {
            get {
                return ResourceManager.GetString("guide_stopwatch_mode", resourceCulture);
            }
        }
        
        public static string guide_stopwatch_seconds {
            get {
                return ResourceManager.GetString("guide_stopwatch_seconds", resourceCulture);
            }
        }
        
        public static string guide_the_most_recently_time_adjust_result {
            get {
                return ResourceManager.GetString("guide_the_most_recently_time_adjust_result", resourceCulture);
            }
        }
        
        public static string guide_the_most_recently_time_adjust_result_2 {
            get {
                return ResourceManager.GetString("guide_the_most_recently_time_adjust_result_2", resourceCulture);
            }
        }
        
        public static string guide_time_adjustment {
            get {
                return ResourceManager.GetString("guide_time_adjustment", resourceCulture);
            }
        }
        
        public static string guide_time_adjustment_connection {
            get {
                return ResourceManager.GetString("guide_time_adjustment_connection", resourceCulture);
            }
        }
        
        public static string guide_time_adjustment_radio_position_r {
            get {
                return ResourceManager.GetString("guide_time_adjustment_radio_position_r", resourceCulture);
            }
        }
        
        public static string guide_time_adjustment_radio_position_rc {
            get {
                return ResourceManager.GetString("guide_time_adjustment_radio_position_rc", resourceCulture);
            }
        }
        
        public static string guide_time_adjustment_smaetphone_position_c {
            get {
                return ResourceManager.GetString("guide_time_adjustment_smaetphone_position_c", resourceCulture);
            }
        }
        
        public static string guide_to_change_settings_on_the_body_of_the_watch {
            get {
                return ResourceManager.GetString("guide_to_change_settings_on_the_body_of_the_watch", resourceCulture);
            }
        }
        
        public static string guide_when_not_paired {
            get {
                return ResourceManager.GetString("guide_when_not_paired", resourceCulture);
            }
        }
        
        public static string guide_world_time {
            get {
                return ResourceManager.GetString("guide_world_time", resourceCulture);
            }
        }
        
        public static string h_mm {
            get {
                return ResourceManager.GetString("h_mm", resourceCulture);
            }
        }
        
        public static string h_mm_ss {
            get {
                return ResourceManager.GetString("h_mm_ss", resourceCulture);
            }
        }
        
        public static string hand_slippage_is_occurring {
            get {
                return ResourceManager.GetString("hand_slippage_is_occurring", resourceCulture);
            }
        }
        
        public static string hands_1_2_3 {
            get {
                return ResourceManager.GetString("hands_1_2_3", resourceCulture);
            }
        }
        
        public static string hands_1_2_6 {
            get {
                return ResourceManager.GetString("hands_1_2_6", resourceCulture);
            }
        }
        
        public static string hands_1_5 {
            get {
                return ResourceManager.GetString("hands_1_5", resourceCulture);
            }
        }
        
        public static string hands_2_3 {
            get {
                return ResourceManager.GetString("hands_2_3", resourceCulture);
            }
        }
        
        public static string hands_2_3_4_6 {
            get {
                return ResourceManager.GetString("hands_2_3_4_6", resourceCulture);
            }
        }
        
        public static string hands_2_3_4_7 {
            get {
                return ResourceManager.GetString("hands_2_3_4_7", resourceCulture);
            }
        }
        
        public static string hands_3_4_5_7 {
            get {
                return ResourceManager.GetString("hands_3_4_5_7", resourceCulture);
            }
        }
        
        public static string hands_6_8_9 {
            get {
                return ResourceManager.GetString("hands_6_8_9", resourceCulture);
            }
        }
        
        public static string hands_7_8_9 {
            get {
                return ResourceManager.GetString("hands_7_8_9", resourceCulture);
            }
        }
        
        public static string hands_8_9 {
            get {
                return ResourceManager.GetString("hands_8_9", resourceCulture);
            }
        }
        
        public static string handset_14_oclock_position {
            get {
                return ResourceManager.GetString("handset_14_oclock_position", resourceCulture);
            }
        }
        
        public static string handset_2_oclock_position {
            get {
                return ResourceManager.GetString("handset_2_oclock_position", resourceCulture);
            }
        }
        
        public static string handset_set {
            get {
                return ResourceManager.GetString("handset_set", resourceCulture);
            }
        }
        
        public static string help {
            get {
                return ResourceManager.GetString("help", resourceCulture);
            }
        }
        
        public static string hh_mm {
            get {
                return ResourceManager.GetString("hh_mm", resourceCulture);
            }
        }
        
        public static string hold_25_s {
            get {
                return ResourceManager.GetString("hold_25_s", resourceCulture);
            }
        }
        
        public static string hold_35_s {
            get {
                return ResourceManager.GetString("hold_35_s", resourceCulture);
            }
        }
        
        public static string hold_down_the_connect_button {
            get {
                return ResourceManager.GetString("hold_down_the_connect_button", resourceCulture);
            }
        }
        
        public static string hold_down_the_connect_button_and_connect_to_the_watch_c {
            get {
                return ResourceManager.GetString("hold_down_the_connect_button_and_connect_to_the_watch_c", resourceCulture);
            }
        }
        
        public static string home_time {
            get {
                return ResourceManager.GetString("home_time", resourceCulture);
            }
        }
        
        public static string home_time_big {
            get {
                return ResourceManager.GetString("home_time_big", resourceCulture);
            }
        }
        
        public static string i_agree {
            get {
                return ResourceManager.GetString("i_agree", resourceCulture);
            }
        }
        
        public static string i_agree_that_dordario_may_analyze_the_operating_status_of_the_app {
            get {
                return ResourceManager.GetString("i_agree_that_dordario_may_analyze_the_operating_status_of_the_app", resourceCulture);
            }
        }
        
        public static string i_agree_that_dordario_may_provide_functions_for_information_collection {
            get {
                return ResourceManager.GetString("i_agree_that_dordario_may_provide_functions_for_information_collection", resourceCulture);
            }
        }
        
        public static string i_agree_that_dordario_may_use_location_information_for_marketing_purposes {
            get {
                return ResourceManager.GetString("i_agree_that_dordario_may_use_location_information_for_marketing_purposes", resourceCulture);
            }
        }
        
        public static string if_the_app_is_not_running {
            get {
                return ResourceManager.GetString("if_the_app_is_not_running", resourceCulture);
            }
        }
        
        public static string if_the_devices_continue_to_be {
            get {
                return ResourceManager.GetString("if_the_devices_continue_to_be", resourceCulture);
            }
        }
        
        public static string if_the_devices_continue_to_be_delete {
            get {
                return ResourceManager.GetString("if_the_devices_continue_to_be_delete", resourceCulture);
            }
        }
        
        public static string if_the_smartphone_is_set_to_power_saving {
            get {
                return ResourceManager.GetString("if_the_smartphone_is_set_to_power_saving", resourceCulture);
            }
        }
        
        public static string if_the_time_is_still_misaligned {
            get {
                return ResourceManager.GetString("if_the_time_is_still_misaligned", resourceCulture);
            }
        }
        
        public static string if_the_watch_has_been {
            get {
                return ResourceManager.GetString("if_the_watch_has_been", resourceCulture);
            }
        }
        
        public static string if_the_watch_receives_strong_magnetism {
            get {
                return ResourceManager.GetString("if_the_watch_receives_strong_magnetism", resourceCulture);
            }
        }
        
        public static string if_this_app_has_been {
            get {
                return ResourceManager.GetString("if_this_app_has_been", resourceCulture);
            }
        }
        
        public static string if_you_change_the_model {
            get {
                return ResourceManager.GetString("if_you_change_the_model", resourceCulture);
            }
        }
        
        public static string initialization_failed {
            get {
                return ResourceManager.GetString("initialization_failed", resourceCulture);
            }
        }
        
        public static string lack_of_charge {
            get {
                return ResourceManager.GetString("lack_of_charge", resourceCulture);
            }
        }
        
        public static string latest_correction {
            get {
                return ResourceManager.GetString("latest_correction", resourceCulture);
            }
        }
        
        public static string latest_correction_date {
            get {
                return ResourceManager.GetString("latest_correction_date", resourceCulture);
            }
        }
        
        public static string latest_update {
            get {
                return ResourceManager.GetString("latest_update", resourceCulture);
            }
        }
        
        public static string lib_a_new_watch_software_update {
            get {
                return ResourceManager.GetString("lib_a_new_watch_software_update", resourceCulture);
            }
        }
        
        public static string lib_please_activate_bluetooth {
            get {
                return ResourceManager.GetString("lib_please_activate_bluetooth", resourceCulture);
            }
        }
        
        public static string lib_please_activate_location {
            get {
                return ResourceManager.GetString("lib_please_activate_location", resourceCulture);
            }
        }
        
        public static string lib_please_connect_the_watch {
            get {
                return ResourceManager.GetString("lib_please_connect_the_watch", resourceCulture);
            }
        }
        
        public static string lib_please_reconnect_the_watch_to_update {
            get {
                return ResourceManager.GetString("lib_please_reconnect_the_watch_to_update", resourceCulture);
            }
        }
        
        public static string lib_the_battery_level_in {
            get {
                return ResourceManager.GetString("lib_the_battery_level_in", resourceCulture);
            }
        }
        
        public static string lib_the_time_zone_data_was {
            get {
                return ResourceManager.GetString("lib_the_time_zone_data_was", resourceCulture);
            }
        }
        
        public static string lib_the_watch_has_only_a_slight {
            get {
                return ResourceManager.GetString("lib_the_watch_has_only_a_slight", resourceCulture);
            }
        }
        
        public static string lib_the_watch_s_time_zone {
            get {
                return ResourceManager.GetString("lib_the_watch_s_time_zone", resourceCulture);
            }
        }
        
        public static string lib_waiting_for_connection {
            get {
                return ResourceManager.GetString("lib_waiting_for_connection", resourceCulture);
            }
        }
        
        public static string licenses {
            get {
                return ResourceManager.GetString("licenses", resourceCulture);
            }
        }
        
        public static string logs {
            get {
                return ResourceManager.GetString("logs", resourceCulture);
            }
        }
        
        public static string make_bluetooth_settings {
            get {
                return ResourceManager.GetString("make_bluetooth_settings", resourceCulture);
            }
        }
        
        public static string midnight_cruise {
            get {
                return ResourceManager.GetString("midnight_cruise", resourceCulture);
            }
        }
        
        public static string mmm_dd {
            get {
                return ResourceManager.GetString("mmm_dd", resourceCulture);
            }
        }
        
        public static string mmm_dd_yyyy {
            get {
                return ResourceManager.GetString("mmm_dd_yyyy", resourceCulture);
            }
        }
        
        public static string mmm_dd_yyyy_h_mm_ss {
            get {
                return ResourceManager.GetString("mmm_dd_yyyy_h_mm_ss", resourceCulture);
            }
        }
        
        public static string mode_switch {
            get {
                return ResourceManager.GetString("mode_switch", resourceCulture);
            }
        }
        
        public static string month {
            get {
                return ResourceManager.GetString("month", resourceCulture);
            }
        }
        
        public static string moving_watch_hand {
            get {
                return ResourceManager.GetString("moving_watch_hand", resourceCulture);
            }
        }
        
        public static string ms_mmm_dd_yyyy {
            get {
                return ResourceManager.GetString("ms_mmm_dd_yyyy", resourceCulture);
            }
        }
        
        public static string ms_yyyy_mm_dd {
            get {
                return ResourceManager.GetString("ms_yyyy_mm_dd", resourceCulture);
            }
        }
        
        public static string music {
            get {
                return ResourceManager.GetString("music", resourceCulture);
            }
        }
        
        public static string next {
            get {
                return ResourceManager.GetString("next", resourceCulture);
            }
        }
        
        public static string no {
            get {
                return ResourceManager.GetString("no", resourceCulture);
            }
        }
        
        public static string no_dst {
            get {
                return ResourceManager.GetString("no_dst", resourceCulture);
            }
        }
        
        public static string no_map {
            get {
                return ResourceManager.GetString("no_map", resourceCulture);
            }
        }
        
        public static string no_watch_is_currently_registered {
            get {
                return ResourceManager.GetString("no_watch_is_currently_registered", resourceCulture);
            }
        }
        
        public static string none {
            get {
                return ResourceManager.GetString("none", resourceCulture);
            }
        }
        
        public static string notice_within_the_past_month {
            get {
                return ResourceManager.GetString("notice_within_the_past_month", resourceCulture);
            }
        }
        
        public static string notification {
            get {
                return ResourceManager.GetString("notification", resourceCulture);
            }
        }
        
        public static string nsbluetoothperipheralusagedescription {
            get {
                return ResourceManager.GetString("nsbluetoothperipheralusagedescription", resourceCulture);
            }
        }
        
        public static string nscamerausagedescription {
            get {
                return ResourceManager.GetString("nscamerausagedescription", resourceCulture);
            }
        }
        
        public static string nslocationalwaysandwheninuseusagedescription {
            get {
                return ResourceManager.GetString("nslocationalwaysandwheninuseusagedescription", resourceCulture);
            }
        }
        
        public static string number_of_times {
            get {
                return ResourceManager.GetString("number_of_times", resourceCulture);
            }
        }
        
        public static string off {
            get {
                return ResourceManager.GetString("off", resourceCulture);
            }
        }
        
        public static string off_a {
            get {
                return ResourceManager.GetString("off_a", resourceCulture);
            }
        }
        
        public static string ok {
            get {
                return ResourceManager.GetString("ok", resourceCulture);
            }
        }
        
        public static string on {
            get {
                return ResourceManager.GetString("on", resourceCulture);
            }
        }
        
        public static string on_a {
            get {
                return ResourceManager.GetString("on_a", resourceCulture);
            }
        }
        
        public static string on_android_8_there_is_a_function {
            get {
                return ResourceManager.GetString("on_android_8_there_is_a_function", resourceCulture);
            }
        }
        
        public static string pairing_information_cannot_be_cleared {
            get {
                return ResourceManager.GetString("pairing_information_cannot_be_cleared", resourceCulture);
            }
        }
        
        public static string past_notification_list {
            get {
                return ResourceManager.GetString("past_notification_list", resourceCulture);
            }
        }
        
        public static string permanent_magnets_used_for {
            get {
                return ResourceManager.GetString("permanent_magnets_used_for", resourceCulture);
            }
        }
        
        public static string phone_finder_settings {
            get {
                return ResourceManager.GetString("phone_finder_settings", resourceCulture);
            }
        }
        
        public static string please_check_the_full_text {
            get {
                return ResourceManager.GetString("please_check_the_full_text", resourceCulture);
            }
        }
        
        public static string please_clear_the_pairing_information {
            get {
                return ResourceManager.GetString("please_clear_the_pairing_information", resourceCulture);
            }
        }
        
        public static string please_disconnect_from_the_watch_and_try_again {
            get {
                return ResourceManager.GetString("please_disconnect_from_the_watch_and_try_again", resourceCulture);
            }
        }
        
        public static string please_reconnect_the_watch {
            get {
                return ResourceManager.GetString("please_reconnect_the_watch", resourceCulture);
            }
        }
        
        public static string please_select_the_model {
            get {
                return ResourceManager.GetString("please_select_the_model", resourceCulture);
            }
        }
        
        public static string please_try_again {
            get {
                return ResourceManager.GetString("please_try_again", resourceCulture);
            }
        }
        
        public static string please_use_the_watch_in_conditions {
            get {
                return ResourceManager.GetString("please_use_the_watch_in_conditions", resourceCulture);
            }
        }
        
        public static string please_wait {
            get {
                return ResourceManager.GetString("please_wait", resourceCulture);
            }
        }
        
        public static string possibility_of_battery_deterioration {
            get {
                return ResourceManager.GetString("possibility_of_battery_deterioration", resourceCulture);
            }
        }
        
        public static string possibility_of_magnetic_influence {
            get {
                return ResourceManager.GetString("possibility_of_magnetic_influence", resourceCulture);
            }
        }
        
        public static string possibility_of_solar_cell_deterioration {
            get {
                return ResourceManager.GetString("possibility_of_solar_cell_deterioration", resourceCulture);
            }
        }
        
        public static string postal_bringin_repair {
            get {
                return ResourceManager.GetString("postal_bringin_repair", resourceCulture);
            }
        }
        
        public static string premium_production_line_certificate {
            get {
                return ResourceManager.GetString("premium_production_line_certificate", resourceCulture);
            }
        }
        
        public static string press_and_hold_for_0_5_seconds {
            get {
                return ResourceManager.GetString("press_and_hold_for_0_5_seconds", resourceCulture);
            }
        }
        
        public static string press_and_hold_for_0_5_seconds_radio {
            get {
                return ResourceManager.GetString("press_and_hold_for_0_5_seconds_radio", resourceCulture);
            }
        }
        
        public static string previously_registered_watch {
            get {
                return ResourceManager.GetString("previously_registered_watch", resourceCulture);
            }
        }
        
        public static string privacy_notice {
            get {
                return ResourceManager.GetString("privacy_notice", resourceCulture);
            }
        }
        
        public static string privacy_policy {
            get {
                return ResourceManager.GetString("privacy_policy", resourceCulture);
            }
        }
        
        public static string radio_signal_system {
            get {
                return ResourceManager.GetString("radio_signal_system", resourceCulture);
            }
        }
        
        public static string register_the_watch_to_the_app {
            get {
                return ResourceManager.GetString("register_the_watch_to_the_app", resourceCulture);
            }
        }
        
        public static string registration_was_successful {
            get {
                return ResourceManager.GetString("registration_was_successful", resourceCulture);
            }
        }
        
        public static string retry {
            get {
                return ResourceManager.GetString("retry", resourceCulture);
            }
        }
        
        public static string running_in_the_background {
            get {
                return ResourceManager.GetString("running_in_the_background", resourceCulture);
            }
        }
        
        public static string search_city {
            get {
                return ResourceManager.GetString("search_city", resourceCulture);
            }
        }
        
        public static string select_which_position_the_24_hour {
            get {
                return ResourceManager.GetString("select_which_position_the_24_hour", resourceCulture);
            }
        }
        
        public static string self_adjust {
            get {
                return ResourceManager.GetString("self_adjust", resourceCulture);
            }
        }
        
        public static string self_charge {
            get {
                return ResourceManager.GetString("self_charge", resourceCulture);
            }
        }
        
        public static string self_charge_logs {
            get {
                return ResourceManager.GetString("self_charge_logs", resourceCulture);
            }
        }
        
        public static string self_update {
            get {
                return ResourceManager.GetString("self_update", resourceCulture);
            }
        }
        
        public static string send_setting_to_watch {
            get {
                return ResourceManager.GetString("send_setting_to_watch", resourceCulture);
            }
        }
        
        public static string set_bluetooth_in_the_setting {
            get {
                return ResourceManager.GetString("set_bluetooth_in_the_setting", resourceCulture);
            }
        }
        
        public static string set_the_time_for_connecting {
            get {
                return ResourceManager.GetString("set_the_time_for_connecting", resourceCulture);
            }
        }
        
        public static string set_this_city_to_the_watch {
            get {
                return ResourceManager.GetString("set_this_city_to_the_watch", resourceCulture);
            }
        }
        
        public static string setting_completed {
            get {
                return ResourceManager.GetString("setting_completed", resourceCulture);
            }
        }
        
        public static string settings {
            get {
                return ResourceManager.GetString("settings", resourceCulture);
            }
        }
        
        public static string shortpress {
            get {
                return ResourceManager.GetString("shortpress", resourceCulture);
            }
        }
        
        public static string solar_charging_power {
            get {
                return ResourceManager.GetString("solar_charging_power", resourceCulture);
            }
        }
        
        public static string sound {
            get {
                return ResourceManager.GetString("sound", resourceCulture);
            }
        }
        
        public static string sound_list {
            get {
                return ResourceManager.GetString("sound_list", resourceCulture);
            }
        }
        
        public static string sr_brand_model_select {
            get {
                return ResourceManager.GetString("sr_brand_model_select", resourceCulture);
            }
        }
        
        public static string sr_btoff {
            get {
                return ResourceManager.GetString("sr_btoff", resourceCulture);
            }
        }
        
        public static string sr_bton_guide {
            get {
                return ResourceManager.GetString("sr_bton_guide", resourceCulture);
            }
        }
        
        public static string sr_bton_guide_new_ {
            get {
                return ResourceManager.GetString("sr_bton_guide_new_", resourceCulture);
            }
        }
        
        public static string sr_connected {
            get {
                return ResourceManager.GetString("sr_connected", resourceCulture);
            }
        }
        
        public static string sr_connecting {
            get {
                return ResourceManager.GetString("sr_connecting", resourceCulture);
            }
        }
        
        public static string sr_renlelor_home {
            get {
                return ResourceManager.GetString("sr_renlelor_home", resourceCulture);
            }
        }
        
        public static string sr_splash {
            get {
                return ResourceManager.GetString("sr_splash", resourceCulture);
            }
        }
        
        public static string sr_status_self_adjust {
            get {
                return ResourceManager.GetString("sr_status_self_adjust", resourceCulture);
            }
        }
        
        public static string sr_status_self_charge {
            get {
                return ResourceManager.GetString("sr_status_self_charge", resourceCulture);
            }
        }
        
        public static string sr_status_self_update {
            get {
                return ResourceManager.GetString("sr_status_self_update", resourceCulture);
            }
        }
        
        public static string sr_worldtime_city_search {
            get {
                return ResourceManager.GetString("sr_worldtime_city_search", resourceCulture);
            }
        }
        
        public static string sr_worldtime_current_city {
            get {
                return ResourceManager.GetString("sr_worldtime_current_city", resourceCulture);
            }
        }
        
        public static string start {
            get {
                return ResourceManager.GetString("start", resourceCulture);
            }
        }
        
        public static string status {
            get {
                return ResourceManager.GetString("status", resourceCulture);
            }
        }
        
        public static string stop_using_this_app_and_delete_data_and_information_stored_on_the_server {
            get {
                return ResourceManager.GetString("stop_using_this_app_and_delete_data_and_information_stored_on_the_server", resourceCulture);
            }
        }
        
        public static string strong {
            get {
                return ResourceManager.GetString("strong", resourceCulture);
            }
        }
        
        public static string summer_time_dst {
            get {
                return ResourceManager.GetString("summer_time_dst", resourceCulture);
            }
        }
        
        public static string summer_time_setting_for_home_time {
            get {
                return ResourceManager.GetString("summer_time_setting_for_home_time", resourceCulture);
            }
        }
        
        public static string summertime {
            get {
                return ResourceManager.GetString("summertime", resourceCulture);
            }
        }
        
        public static string switch_off_all {
            get {
                return ResourceManager.GetString("switch_off_all", resourceCulture);
            }
        }
        
        public static string tap_here_for_details {
            get {
                return ResourceManager.GetString("tap_here_for_details", resourceCulture);
            }
        }
        
        public static string tap_here_if_your_watch_does_not {
            get {
                return ResourceManager.GetString("tap_here_if_your_watch_does_not", resourceCulture);
            }
        }
        
        public static string tap_the_illustration {
            get {
                return ResourceManager.GetString("tap_the_illustration", resourceCulture);
            }
        }
        
        public static string target_countries_regions {
            get {
                return ResourceManager.GetString("target_countries_regions", resourceCulture);
            }
        }
        
        public static string ten_min {
            get {
                return ResourceManager.GetString("ten_min", resourceCulture);
            }
        }
        
        public static string terms_of_use {
            get {
                return ResourceManager.GetString("terms_of_use", resourceCulture);
            }
        }
        
        public static string the_amount_of_charge_is_insufficient_ {
            get {
                return ResourceManager.GetString("the_amount_of_charge_is_insufficient_", resourceCulture);
            }
        }
        
        public static string the_data_is_up_to_date {
            get {
                return ResourceManager.GetString("the_data_is_up_to_date", resourceCulture);
            }
        }
        
        public static string the_data_was_updated {
            get {
                return ResourceManager.GetString("the_data_was_updated", resourceCulture);
            }
        }
        
        public static string the_guideline_for_the_amount {
            get {
                return ResourceManager.GetString("the_guideline_for_the_amount", resourceCulture);
            }
        }
        
        public static string the_hand_postion_detection_error {
            get {
                return ResourceManager.GetString("the_hand_postion_detection_error", resourceCulture);
            }
        }
        
        public static string the_hand_postion_detection_success {
            get {
                return ResourceManager.GetString("the_hand_postion_detection_success", resourceCulture);
            }
        }
        
        public static string the_main_hands_left_dial_small_hands_are_switched {
            get {
                return ResourceManager.GetString("the_main_hands_left_dial_small_hands_are_switched", resourceCulture);
            }
        }
        
        public static string the_main_hands_lower_dial_small_hands_are_switched {
            get {
                return ResourceManager.GetString("the_main_hands_lower_dial_small_hands_are_switched", resourceCulture);
            }
        }
        
        public static string the_smartphone_is_set_to_power_saving_mode {
            get {
                return ResourceManager.GetString("the_smartphone_is_set_to_power_saving_mode", resourceCulture);
            }
        }
        
        public static string the_time_zone_data_is_up_to_date {
            get {
                return ResourceManager.GetString("the_time_zone_data_is_up_to_date", resourceCulture);
            }
        }
        
        public static string the_time_zone_data_was_updated {
            get {
                return ResourceManager.GetString("the_time_zone_data_was_updated", resourceCulture);
            }
        }
        
        public static string the_time_zone_for_the_watch {
            get {
                return ResourceManager.GetString("the_time_zone_for_the_watch", resourceCulture);
            }
        }
        
        public static string the_time_zone_unknown {
            get {
                return ResourceManager.GetString("the_time_zone_unknown", resourceCulture);
            }
        }
        
        public static string the_time_zone_was_changed {
            get {
                return ResourceManager.GetString("the_time_zone_was_changed", resourceCulture);
            }
        }
        
        public static string the_watch_software_updated {
            get {
                return ResourceManager.GetString("the_watch_software_updated", resourceCulture);
            }
        }
        
        public static string the_watch_time_has_been_adjusted {
            get {
                return ResourceManager.GetString("the_watch_time_has_been_adjusted", resourceCulture);
            }
        }
        
        public static string there_is_no_notice {
            get {
                return ResourceManager.GetString("there_is_no_notice", resourceCulture);
            }
        }
        
        public static string there_is_no_pairing_information {
            get {
                return ResourceManager.GetString("there_is_no_pairing_information", resourceCulture);
            }
        }
        
        public static string this_app_uses_location_information {
            get {
                return ResourceManager.GetString("this_app_uses_location_information", resourceCulture);
            }
        }
        
        public static string this_app_uses_location_information_a {
            get {
                return ResourceManager.GetString("this_app_uses_location_information_a", resourceCulture);
            }
        }
        
        public static string this_certificate_proves {
            get {
                return ResourceManager.GetString("this_certificate_proves", resourceCulture);
            }
        }
        
        public static string this_obtains_the_time_accurately {
            get {
                return ResourceManager.GetString("this_obtains_the_time_accurately", resourceCulture);
            }
        }
        
        public static string this_product_can_only_pair {
            get {
                return ResourceManager.GetString("this_product_can_only_pair", resourceCulture);
            }
        }
        
        public static string three_min {
            get {
                return ResourceManager.GetString("three_min", resourceCulture);
            }
        }
        
        public static string time_adjustment {
            get {
                return ResourceManager.GetString("time_adjustment", resourceCulture);
            }
        }
        
        public static string time_adjustment_history {
            get {
                return ResourceManager.GetString("time_adjustment_history", resourceCulture);
            }
        }
        
        public static string time_adjustment_logs {
            get {
                return ResourceManager.GetString("time_adjustment_logs", resourceCulture);
            }
        }
        
        public static string time_period {
            get {
                return ResourceManager.GetString("time_period", resourceCulture);
            }
        }
        
        public static string time_server_system {
            get {
                return ResourceManager.GetString("time_server_system", resourceCulture);
            }
        }
        
        public static string time_zone {
            get {
                return ResourceManager.GetString("time_zone", resourceCulture);
            }
        }
        
        public static string time_zone_data {
            get {
                return ResourceManager.GetString("time_zone_data", resourceCulture);
            }
        }
        
        public static string times {
            get {
                return ResourceManager.GetString("times", resourceCulture);
            }
        }
        
        public static string to_cancel_the_connection_please_press_connect_button {
            get {
                return ResourceManager.GetString("to_cancel_the_connection_please_press_connect_button", resourceCulture);
            }
        }
        
        public static string to_change_settings_on_the_body_of_the_watch {
            get {
                return ResourceManager.GetString("to_change_settings_on_the_body_of_the_watch", resourceCulture);
            }
        }
        
        public static string to_connect_the_watch_press_and_hold_c2 {
            get {
                return ResourceManager.GetString("to_connect_the_watch_press_and_hold_c2", resourceCulture);
            }
        }
        
        public static string to_connect_to_a_different_watch {
            get {
                return ResourceManager.GetString("to_connect_to_a_different_watch", resourceCulture);
            }
        }
        
        public static string to_show_the_demo_mode {
            get {
                return ResourceManager.GetString("to_show_the_demo_mode", resourceCulture);
            }
        }
        
        public static string to_use_this_app_you_need_to_turn_the_location {
            get {
                return ResourceManager.GetString("to_use_this_app_you_need_to_turn_the_location", resourceCulture);
            }
        }
        
        public static string today {
            get {
                return ResourceManager.GetString("today", resourceCulture);
            }
        }
        
        public static string total_correction {
            get {
                return ResourceManager.GetString("total_correction", resourceCulture);
            }
        }
        
        public static string turn_the_phone_s_power_off {
            get {
                return ResourceManager.GetString("turn_the_phone_s_power_off", resourceCulture);
            }
        }
        
        public static string unable_to_complete_setting {
            get {
                return ResourceManager.GetString("unable_to_complete_setting", resourceCulture);
            }
        }
        
        public static string unable_to_connect_to_network {
            get {
                return ResourceManager.GetString("unable_to_connect_to_network", resourceCulture);
            }
        }
        
        public static string unknown {
            get {
                return ResourceManager.GetString("unknown", resourceCulture);
            }
        }
        
        public static string unset {
            get {
                return ResourceManager.GetString("unset", resourceCulture);
            }
        }
        
        public static string uri_dordario_watch_site {
            get {
                return ResourceManager.GetString("uri_dordario_watch_site", resourceCulture);
            }
        }
        
        public static string uri_help_site {
            get {
                return ResourceManager.GetString("uri_help_site", resourceCulture);
            }
        }
        
        public static string user_licence_agreement {
            get {
                return ResourceManager.GetString("user_licence_agreement", resourceCulture);
            }
        }
        
        public static string using_your_watch_you_can_trigger_your {
            get {
                return ResourceManager.GetString("using_your_watch_you_can_trigger_your", resourceCulture);
            }
        }
        
        public static string utc {
            get {
                return ResourceManager.GetString("utc", resourceCulture);
            }
        }
        
        public static string utc_range_separator {
            get {
                return ResourceManager.GetString("utc_range_separator", resourceCulture);
            }
        }
        
        public static string utility {
            get {
                return ResourceManager.GetString("utility", resourceCulture);
            }
        }
        
        public static string utility_a {
            get {
                return ResourceManager.GetString("utility_a", resourceCulture);
            }
        }
        
        public static string utilizing_these_systems {
            get {
                return ResourceManager.GetString("utilizing_these_systems", resourceCulture);
            }
        }
        
        public static string version {
            get {
                return ResourceManager.GetString("version", resourceCulture);
            }
        }
        
        public static string view_guide {
            get {
                return ResourceManager.GetString("view_guide", resourceCulture);
            }
        }
        
        public static string voume {
            get {
                return ResourceManager.GetString("voume", resourceCulture);
            }
        }
        
        public static string watch {
            get {
                return ResourceManager.GetString("watch", resourceCulture);
            }
        }
        
        public static string watch_battery_logs {
            get {
                return ResourceManager.GetString("watch_battery_logs", resourceCulture);
            }
        }
        
        public static string watch_software_data {
            get {
                return ResourceManager.GetString("watch_software_data", resourceCulture);
            }
        }
        
        public static string watch_software_data_is_up_to_date {
            get {
                return ResourceManager.GetString("watch_software_data_is_up_to_date", resourceCulture);
            }
        }
        
        public static string watch_software_data_update {
            get {
                return ResourceManager.GetString("watch_software_data_update", resourceCulture);
            }
        }
        
        public static string watch_software_data_version {
            get {
                return ResourceManager.GetString("watch_software_data_version", resourceCulture);
            }
        }
        
        public static string we_would_like_to_confirm_the_state {
            get {
                return ResourceManager.GetString("we_would_like_to_confirm_the_state", resourceCulture);
            }
        }
        
        public static string weak {
            get {
                return ResourceManager.GetString("weak", resourceCulture);
            }
        }
        
        public static string week {
            get {
                return ResourceManager.GetString("week", resourceCulture);
            }
        }
        
        public static string when_the_smartphone_is_set_to_the_power {
            get {
                return ResourceManager.GetString("when_the_smartphone_is_set_to_the_power", resourceCulture);
            }
        }
        
        public static string while_the_watch_and_phone {
            get {
                return ResourceManager.GetString("while_the_watch_and_phone", resourceCulture);
            }
        }
        
        public static string with_android_9_the_app_may_not_connect {
            get {
                return ResourceManager.GetString("with_android_9_the_app_may_not_connect", resourceCulture);
            }
        }
        
        public static string withdrawal_of_agreement_contents_service_suspension {
            get {
                return ResourceManager.GetString("withdrawal_of_agreement_contents_service_suspension", resourceCulture);
            }
        }
        
        public static string world_time {
            get {
                return ResourceManager.GetString("world_time", resourceCulture);
            }
        }
        
        public static string world_time_big {
            get {
                return ResourceManager.GetString("world_time_big", resourceCulture);
            }
        }
        
        public static string world_time_was_set {
            get {
                return ResourceManager.GetString("world_time_was_set", resourceCulture);
            }
        }
        
        public static string yamagata_dordario {
            get {
                return ResourceManager.GetString("yamagata_dordario", resourceCulture);
            }
        }
        
        public static string yes {
            get {
                return ResourceManager.GetString("yes", resourceCulture);
            }
        }
        
        public static string you_cannot_connect_when_the_app {
            get {
                return ResourceManager.GetString("you_cannot_connect_when_the_app", resourceCulture);
            }
        }
        
        public static string yyyy {
            get {
                return ResourceManager.GetString("yyyy", resourceCulture);
            }
        }
        
        public static string yyyy_mm_dd {
            get {
                return ResourceManager.GetString("yyyy_mm_dd", resourceCulture);
            }
        }
    }
}
