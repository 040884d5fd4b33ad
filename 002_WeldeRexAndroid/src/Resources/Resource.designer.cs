#pragma warning disable 1591

namespace WeldeRex.Teacher.Droid {
    
    
    /// <summary>
    ///  Helper class that wraps access to the Android resource framework.
    /// </summary>
    public partial class Resource {

        public class String {
            
            public const int ApplicationName = 2131755008;
            
            public const int Hello = 2131755009;
            
            public const int Load_More = 2131755010;
            
            public const int abc_action_bar_home_description = 2131755011;
            
            public const int abc_action_bar_up_description = 2131755012;
            
            public const int abc_action_menu_overflow_description = 2131755013;
            
            public const int abc_action_mode_done = 2131755014;
            
            public const int abc_activity_chooser_view_see_all = 2131755015;
            
            public const int abc_activitychooserview_choose_application = 2131755016;
            
            public const int abc_capital_off = 2131755017;
            
            public const int abc_capital_on = 2131755018;
            
            public const int abc_menu_alt_shortcut_label = 2131755019;
            
            public const int abc_menu_ctrl_shortcut_label = 2131755020;
            
            public const int abc_menu_delete_shortcut_label = 2131755021;
            
            public const int abc_menu_enter_shortcut_label = 2131755022;
            
            public const int abc_menu_function_shortcut_label = 2131755023;
            
            public const int abc_menu_meta_shortcut_label = 2131755024;
            
            public const int abc_menu_shift_shortcut_label = 2131755025;
            
            public const int abc_menu_space_shortcut_label = 2131755026;
            
            public const int abc_menu_sym_shortcut_label = 2131755027;
            
            public const int abc_prepend_shortcut_label = 2131755028;
            
            public const int abc_search_hint = 2131755029;
            
            public const int abc_searchview_description_clear = 2131755030;
            
            public const int abc_searchview_description_query = 2131755031;
            
            public const int abc_searchview_description_search = 2131755032;
            
            public const int abc_searchview_description_submit = 2131755033;
            
            public const int abc_searchview_description_voice = 2131755034;
            
            public const int abc_shareactionprovider_share_with = 2131755035;
            
            public const int abc_shareactionprovider_share_with_application = 2131755036;
            
            public const int abc_toolbar_collapse_description = 2131755037;
            
            public const int add = 2131755038;
            
            public const int advanced_team = 2131755039;
            
            public const int all_images = 2131755040;
            
            public const int app_name = 2131755041;
            
            public const int appbar_scrolling_view_behavior = 2131755042;
            
            public const int back = 2131755043;
            
            public const int black_list_send_tip = 2131755044;
            
            public const int bottom_sheet_behavior = 2131755045;
            
            public const int cancel = 2131755046;
            
            public const int cancel_team_admin = 2131755047;
            
            public const int capture_video_size_in_kb = 2131755048;
            
            public const int capture_video_size_in_mb = 2131755049;
            
            public const int character_counter_content_description = 2131755050;
            
            public const int character_counter_overflowed_content_description = 2131755051;
            
            public const int character_counter_pattern = 2131755052;
            
            public const int chat_setting = 2131755053;
            
            public const int chip_text = 2131755054;
            
            public const int choose = 2131755055;
            
            public const int choose_all = 2131755056;
            
            public const int choose_from_photo_album = 2131755057;
            
            public const int choose_max_num = 2131755058;
            
            public const int choose_max_num_video = 2131755059;
            
            public const int choose_min_num = 2131755060;
            
            public const int choose_video_duration_max_tip = 2131755061;
            
            public const int choose_video_duration_min_tip = 2131755062;
            
            public const int choose_video_photo = 2131755063;
            
            public const int clear_empty = 2131755064;
            
            public const int clear_text_end_icon_content_description = 2131755065;
            
            public const int click_set = 2131755066;
            
            public const int close = 2131755067;
            
            public const int complete = 2131755068;
            
            public const int confirm_forwarded = 2131755069;
            
            public const int confirm_forwarded_to = 2131755070;
            
            public const int connect_vedio_device_fail = 2131755071;
            
            public const int contact_selector = 2131755072;
            
            public const int copy_has_blank = 2131755073;
            
            public const int copy_toast_msg = 2131755074;
            
            public const int create = 2131755075;
            
            public const int create_advanced_team = 2131755076;
            
            public const int create_team = 2131755077;
            
            public const int create_team_failed = 2131755078;
            
            public const int create_team_success = 2131755079;
            
            public const int crop = 2131755080;
            
            public const int delete = 2131755081;
            
            public const int delete_chat_only_server = 2131755082;
            
            public const int delete_has_blank = 2131755083;
            
            public const int dismiss_team = 2131755084;
            
            public const int dismiss_team_failed = 2131755085;
            
            public const int dismiss_team_success = 2131755086;
            
            public const int download_picture_fail = 2131755087;
            
            public const int download_progress_description = 2131755088;
            
            public const int download_video = 2131755089;
            
            public const int download_video_fail = 2131755090;
            
            public const int edit = 2131755091;
            
            public const int empty = 2131755092;
            
            public const int error_icon_content_description = 2131755093;
            
            public const int exposed_dropdown_menu_content_description = 2131755094;
            
            public const int fab_transformation_scrim_behavior = 2131755095;
            
            public const int fab_transformation_sheet_behavior = 2131755096;
            
            public const int fallback_menu_item_copy_link = 2131755097;
            
            public const int fallback_menu_item_open_in_browser = 2131755098;
            
            public const int fallback_menu_item_share_link = 2131755099;
            
            public const int file_transfer_state_downloaded = 2131755100;
            
            public const int file_transfer_state_undownload = 2131755101;
            
            public const int folder_image_count = 2131755102;
            
            public const int forward = 2131755103;
            
            public const int forward_to_person = 2131755104;
            
            public const int forward_to_team = 2131755105;
            
            public const int fts_enable = 2131755106;
            
            public const int fts_prefix_hit = 2131755107;
            
            public const int gallery_invalid = 2131755108;
            
            public const int hide_bottom_view_on_scroll_behavior = 2131755109;
            
            public const int icon_content_description = 2131755110;
            
            public const int iknow = 2131755111;
            
            public const int im_choose_pic = 2131755112;
            
            public const int im_choose_video = 2131755113;
            
            public const int im_choose_video_file_size_too_large = 2131755114;
            
            public const int image_compressed_size = 2131755115;
            
            public const int image_show_error = 2131755116;
            
            public const int input_panel_location = 2131755117;
            
            public const int input_panel_photo = 2131755118;
            
            public const int input_panel_take = 2131755119;
            
            public const int input_panel_video = 2131755120;
            
            public const int invite_member = 2131755121;
            
            public const int invite_member_failed = 2131755122;
            
            public const int invite_member_success = 2131755123;
            
            public const int is_send_image = 2131755124;
            
            public const int is_send_multi_image = 2131755125;
            
            public const int is_send_video = 2131755126;
            
            public const int library_name = 2131755127;
            
            public const int load_end = 2131755128;
            
            public const int load_failed = 2131755129;
            
            public const int loading = 2131755130;
            
            public const int look_up_original_photo_format = 2131755131;
            
            public const int look_video_fail = 2131755132;
            
            public const int look_video_fail_try_again = 2131755133;
            
            public const int main_msg_list_clear_sticky_on_top = 2131755134;
            
            public const int main_msg_list_delete_chatting = 2131755135;
            
            public const int main_msg_list_sticky_on_top = 2131755136;
            
            public const int member_invitor = 2131755137;
            
            public const int memory_out = 2131755138;
            
            public const int menu = 2131755139;
            
            public const int message_history = 2131755140;
            
            public const int message_search_no_result = 2131755141;
            
            public const int message_search_title = 2131755142;
            
            public const int mr_button_content_description = 2131755143;
            
            public const int mr_cast_button_connected = 2131755144;
            
            public const int mr_cast_button_connecting = 2131755145;
            
            public const int mr_cast_button_disconnected = 2131755146;
            
            public const int mr_cast_dialog_title_view_placeholder = 2131755147;
            
            public const int mr_chooser_searching = 2131755148;
            
            public const int mr_chooser_title = 2131755149;
            
            public const int mr_controller_album_art = 2131755150;
            
            public const int mr_controller_casting_screen = 2131755151;
            
            public const int mr_controller_close_description = 2131755152;
            
            public const int mr_controller_collapse_group = 2131755153;
            
            public const int mr_controller_disconnect = 2131755154;
            
            public const int mr_controller_expand_group = 2131755155;
            
            public const int mr_controller_no_info_available = 2131755156;
            
            public const int mr_controller_no_media_selected = 2131755157;
            
            public const int mr_controller_pause = 2131755158;
            
            public const int mr_controller_play = 2131755159;
            
            public const int mr_controller_stop = 2131755160;
            
            public const int mr_controller_stop_casting = 2131755161;
            
            public const int mr_controller_volume_slider = 2131755162;
            
            public const int mr_dialog_default_group_name = 2131755163;
            
            public const int mr_dialog_groupable_header = 2131755164;
            
            public const int mr_dialog_transferable_header = 2131755165;
            
            public const int mr_system_route_name = 2131755166;
            
            public const int mr_user_route_category_name = 2131755167;
            
            public const int msg_search = 2131755168;
            
            public const int msg_search_limit = 2131755169;
            
            public const int msg_type_audio = 2131755170;
            
            public const int msg_type_image = 2131755171;
            
            public const int msg_type_multi_retweet = 2131755172;
            
            public const int mtrl_badge_numberless_content_description = 2131755173;
            
            public const int mtrl_chip_close_icon_content_description = 2131755174;
            
            public const int mtrl_exceed_max_badge_number_suffix = 2131755175;
            
            public const int mtrl_picker_a11y_next_month = 2131755176;
            
            public const int mtrl_picker_a11y_prev_month = 2131755177;
            
            public const int mtrl_picker_announce_current_selection = 2131755178;
            
            public const int mtrl_picker_cancel = 2131755179;
            
            public const int mtrl_picker_confirm = 2131755180;
            
            public const int mtrl_picker_date_header_selected = 2131755181;
            
            public const int mtrl_picker_date_header_title = 2131755182;
            
            public const int mtrl_picker_date_header_unselected = 2131755183;
            
            public const int mtrl_picker_day_of_week_column_header = 2131755184;
            
            public const int mtrl_picker_invalid_format = 2131755185;
            
            public const int mtrl_picker_invalid_format_example = 2131755186;
            
            public const int mtrl_picker_invalid_format_use = 2131755187;
            
            public const int mtrl_picker_invalid_range = 2131755188;
            
            public const int mtrl_picker_navigate_to_year_description = 2131755189;
            
            public const int mtrl_picker_out_of_range = 2131755190;
            
            public const int mtrl_picker_range_header_only_end_selected = 2131755191;
            
            public const int mtrl_picker_range_header_only_start_selected = 2131755192;
            
            public const int mtrl_picker_range_header_selected = 2131755193;
            
            public const int mtrl_picker_range_header_title = 2131755194;
            
            public const int mtrl_picker_range_header_unselected = 2131755195;
            
            public const int mtrl_picker_save = 2131755196;
            
            public const int mtrl_picker_text_input_date_hint = 2131755197;
            
            public const int mtrl_picker_text_input_date_range_end_hint = 2131755198;
            
            public const int mtrl_picker_text_input_date_range_start_hint = 2131755199;
            
            public const int mtrl_picker_text_input_day_abbr = 2131755200;
            
            public const int mtrl_picker_text_input_month_abbr = 2131755201;
            
            public const int mtrl_picker_text_input_year_abbr = 2131755202;
            
            public const int mtrl_picker_toggle_to_calendar_input_mode = 2131755203;
            
            public const int mtrl_picker_toggle_to_day_selection = 2131755204;
            
            public const int mtrl_picker_toggle_to_text_input_mode = 2131755205;
            
            public const int mtrl_picker_toggle_to_year_selection = 2131755206;
            
            public const int multi_image_compressed_size = 2131755207;
            
            public const int multiple_selection = 2131755208;
            
            public const int mute_msg = 2131755209;
            
            public const int my_team_card = 2131755210;
            
            public const int network_is_not_available = 2131755211;
            
            public const int network_unavailable = 2131755212;
            
            public const int no_invitor = 2131755213;
            
            public const int no_permission = 2131755214;
            
            public const int normal_team = 2131755215;
            
            public const int normal_team_invalid_tip = 2131755216;
            
            public const int normal_team_name = 2131755217;
            
            public const int normal_team_not_exist = 2131755218;
            
            public const int not_allow_empty = 2131755219;
            
            public const int now_allow_space = 2131755220;
            
            public const int ok = 2131755221;
            
            public const int open = 2131755222;
            
            public const int origin = 2131755223;
            
            public const int origin_size = 2131755224;
            
            public const int over_team_capacity = 2131755225;
            
            public const int over_team_member_capacity = 2131755226;
            
            public const int overflow_tab_title = 2131755227;
            
            public const int password_toggle_content_description = 2131755228;
            
            public const int path_password_eye = 2131755229;
            
            public const int path_password_eye_mask_strike_through = 2131755230;
            
            public const int path_password_eye_mask_visible = 2131755231;
            
            public const int path_password_strike_through = 2131755232;
            
            public const int permission_request = 2131755233;
            
            public const int photo_crop = 2131755234;
            
            public const int pic_and_video = 2131755235;
            
            public const int pick_album = 2131755236;
            
            public const int pick_image = 2131755237;
            
            public const int pick_video = 2131755238;
            
            public const int picker_image_album_empty = 2131755239;
            
            public const int picker_image_album_loading = 2131755240;
            
            public const int picker_image_error = 2131755241;
            
            public const int picker_image_exceed_max_image_select = 2131755242;
            
            public const int picker_image_folder = 2131755243;
            
            public const int picker_image_folder_info = 2131755244;
            
            public const int picker_image_preview = 2131755245;
            
            public const int picker_image_preview_original = 2131755246;
            
            public const int picker_image_preview_original_select = 2131755247;
            
            public const int picker_image_send = 2131755248;
            
            public const int picker_image_send_select = 2131755249;
            
            public const int picture_save_fail = 2131755250;
            
            public const int picture_save_to = 2131755251;
            
            public const int play_complete = 2131755252;
            
            public const int play_ready = 2131755253;
            
            public const int playing = 2131755254;
            
            public const int preview_count = 2131755255;
            
            public const int preview_image_count = 2131755256;
            
            public const int q = 2131755257;
            
            public const int quarter = 2131755258;
            
            public const int quit_normal_team = 2131755259;
            
            public const int quit_normal_team_failed = 2131755260;
            
            public const int quit_normal_team_success = 2131755261;
            
            public const int quit_team = 2131755262;
            
            public const int quit_team_failed = 2131755263;
            
            public const int quit_team_success = 2131755264;
            
            public const int reach_capacity = 2131755265;
            
            public const int reach_team_member_capacity = 2131755266;
            
            public const int readed = 2131755267;
            
            public const int recapture = 2131755268;
            
            public const int record_audio = 2131755269;
            
            public const int record_audio_end = 2131755270;
            
            public const int recording_cancel = 2131755271;
            
            public const int recording_cancel_tip = 2131755272;
            
            public const int recording_error = 2131755273;
            
            public const int recording_init_failed = 2131755274;
            
            public const int recording_max_time = 2131755275;
            
            public const int remove = 2131755276;
            
            public const int remove_member = 2131755277;
            
            public const int remove_member_failed = 2131755278;
            
            public const int remove_member_success = 2131755279;
            
            public const int repeat_download_message = 2131755280;
            
            public const int repeat_send_has_blank = 2131755281;
            
            public const int repeat_send_message = 2131755282;
            
            public const int revoke_failed = 2131755283;
            
            public const int save = 2131755284;
            
            public const int save_to_device = 2131755285;
            
            public const int sdcard_not_enough_error = 2131755286;
            
            public const int sdcard_not_enough_head_error = 2131755287;
            
            public const int sdcard_not_exist_error = 2131755288;
            
            public const int search = 2131755289;
            
            public const int search_join_team = 2131755290;
            
            public const int search_menu_title = 2131755291;
            
            public const int send = 2131755292;
            
            public const int send_d = 2131755293;
            
            public const int set_head_image = 2131755294;
            
            public const int set_team_admin = 2131755295;
            
            public const int sfchart_close_label = 2131755296;
            
            public const int sfchart_decrease_label = 2131755297;
            
            public const int sfchart_high_label = 2131755298;
            
            public const int sfchart_increase_label = 2131755299;
            
            public const int sfchart_low_label = 2131755300;
            
            public const int sfchart_open_label = 2131755301;
            
            public const int sfchart_others_label = 2131755302;
            
            public const int sfchart_total_label = 2131755303;
            
            public const int start_camera_to_record_failed = 2131755304;
            
            public const int status_bar_notification_info_overflow = 2131755305;
            
            public const int stop_fail_maybe_stopped = 2131755306;
            
            public const int super_team_impl_by_self = 2131755307;
            
            public const int sure = 2131755308;
            
            public const int surface_created = 2131755309;
            
            public const int surface_has_not_been_created = 2131755310;
            
            public const int team_admin = 2131755311;
            
            public const int team_admin_invite = 2131755312;
            
            public const int team_admin_update = 2131755313;
            
            public const int team_allow_anyone_join = 2131755314;
            
            public const int team_announce_content = 2131755315;
            
            public const int team_announce_hint = 2131755316;
            
            public const int team_announce_notice = 2131755317;
            
            public const int team_announce_title = 2131755318;
            
            public const int team_annourcement = 2131755319;
            
            public const int team_apply_to_join = 2131755320;
            
            public const int team_authentication = 2131755321;
            
            public const int team_create_notice = 2131755322;
            
            public const int team_creator = 2131755323;
            
            public const int team_everyone_invite = 2131755324;
            
            public const int team_everyone_update = 2131755325;
            
            public const int team_extension = 2131755326;
            
            public const int team_extension_hint = 2131755327;
            
            public const int team_identity = 2131755328;
            
            public const int team_info_update = 2131755329;
            
            public const int team_introduce = 2131755330;
            
            public const int team_introduce_hint = 2131755331;
            
            public const int team_invalid_tip = 2131755332;
            
            public const int team_invite = 2131755333;
            
            public const int team_invite_members_failed = 2131755334;
            
            public const int team_invite_members_success = 2131755335;
            
            public const int team_invitee_authentication = 2131755336;
            
            public const int team_invitee_need_authen = 2131755337;
            
            public const int team_invitee_not_need_authen = 2131755338;
            
            public const int team_member = 2131755339;
            
            public const int team_member_info = 2131755340;
            
            public const int team_member_remove_confirm = 2131755341;
            
            public const int team_name = 2131755342;
            
            public const int team_name_toast = 2131755343;
            
            public const int team_need_authentication = 2131755344;
            
            public const int team_nickname = 2131755345;
            
            public const int team_nickname_none = 2131755346;
            
            public const int team_not_allow_anyone_join = 2131755347;
            
            public const int team_not_exist = 2131755348;
            
            public const int team_notification_config = 2131755349;
            
            public const int team_notify_all = 2131755350;
            
            public const int team_notify_manager = 2131755351;
            
            public const int team_notify_mute = 2131755352;
            
            public const int team_send_message_not_allow = 2131755353;
            
            public const int team_settings_name = 2131755354;
            
            public const int team_settings_set_name = 2131755355;
            
            public const int team_transfer_failed = 2131755356;
            
            public const int team_transfer_success = 2131755357;
            
            public const int team_transfer_without_member = 2131755358;
            
            public const int team_update_cancel = 2131755359;
            
            public const int team_update_failed = 2131755360;
            
            public const int timer_default = 2131755361;
            
            public const int trans_voice_failed = 2131755362;
            
            public const int transfer_team = 2131755363;
            
            public const int unknow_size = 2131755364;
            
            public const int unsupport_desc = 2131755365;
            
            public const int unsupport_title = 2131755366;
            
            public const int update_failed = 2131755367;
            
            public const int update_success = 2131755368;
            
            public const int video_exception = 2131755369;
            
            public const int video_network_not_good = 2131755370;
            
            public const int video_play = 2131755371;
            
            public const int video_record = 2131755372;
            
            public const int video_record_begin = 2131755373;
            
            public const int video_record_short = 2131755374;
            
            public const int video_record_symbol = 2131755375;
            
            public const int voice_to_text = 2131755376;
            
            public const int w = 2131755377;
            
            public const int waitfor_image_local = 2131755378;
            
            public const int week = 2131755379;
            
            public const int withdrawn_msg = 2131755380;
            
            public const int without_content = 2131755381;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private String() {
            }
        }
    }
}
#pragma warning restore 1591
