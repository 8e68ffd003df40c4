using UnityEngine;

#region PlayerPrefs Keys

/// <summary>
/// Player Prefsで保存するキーを管理するコンスタントクラス
/// </summary>
public static class PlayerPrefsKey
{
    /// <summary>
    /// シェア報酬受け取りフラグ
    /// </summary>
    public const string shareIncentiveReceive = "nbpt_share_incentive_recieve";

    /// <summary>
    /// シェア報酬受け取りフラグ（Twitter）
    /// </summary>
    public const string shareIncentiveReceiveTW = "nbpt_share_incentive_recieve_tw";

    /// <summary>
    /// シェア報酬受け取りフラグ（Facebook）
    /// </summary>
    public const string shareIncentiveReceiveFB = "nbpt_share_incentive_recieve_fb";

    /// <summary>
    /// プライバシーポリシー同意フラグ
    /// </summary>
    public const string mentalPrivacyPolicy = "nbpt_mental_privacy_policy";
    /// <summary>
    /// 「パラメータが下がると」ポップアップ表示フラグ
    /// </summary>
    public const string mentalAlert = "nbpt_mental_alert";

    /// <summary>
    /// レジューム表示回数
    /// </summary>
    public const string resumeCount = "nbpt_resume_count";

    /// <summary>
    /// ショップアイテムポップアップ表示フラグ
    /// </summary>
    public const string shopAlert = "nbpt_shop_alert";

    /// <summary>
    /// イベントが開始・終了した時、クリアしたルートIDを記録する
    /// </summary>
    public const string eventRouteID = "nbpt_event_route_id";

    /// <summary>
    /// イベント期間中に終了表示したか
    /// </summary>
    public const string eventEndAfterFlag = "nbpt_event_end_after_flag";

    /// <summary>
    /// イベント限界値到達
    /// </summary>
    public const string eventLimitOver = "nbpt_event_limit_over";

    /// <summary>
    /// 序章のプレイ状態 ここから
    /// プロローグ1
    /// </summary>
    public const string prologue = "nbpt_prologue";

    /// <summary>
    /// プロローグ2
    /// </summary>
    public const string prologue2 = "nbpt_prologue2";

    /// <summary>
    /// プロローグ3
    /// </summary>
    public const string prologue3 = "nbpt_prologue3";

    /// <summary>
    /// プロローグルート選択時ポップアップ1回目
    /// </summary>
    public const string prologuePOP1 = "nbpt_prologue_pop1";

    /// <summary>
    /// プロローグルート選択時ポップアップ2回目
    /// </summary>
    public const string prologuePOP2 = "nbpt_prologue_pop2";

    /// <summary>
    /// 誕生日登録や更新をしたか、フラグです。初回は入力画面を出したいので。
    /// </summary>
    public const string birthdayRegist = "nbpt_birthday_regist";

    /// <summary>
    /// BGM音量
    /// </summary>
    public const string bgmVolume = "nbpt_bgm_volume";

    /// <summary>
    /// 効果音音量
    /// </summary>
    public const string seVolume = "nbpt_se_volume";

    /// <summary>
    /// 言語環境（日本語、英語、ドイツ語、フランス語など、画面の言語）
    /// </summary>
    public const string languageType = "nbpt_language_type";

    /// <summary>
    /// 初回起動フラグ
    /// </summary>
    public const string firstStartUp = "nbpt_first_startup";

    /// <summary>
    /// プライバシーポリシー同意フラグ
    /// </summary>
    public const string firstPrivacyPolicy = "nbpt_first_privacy_policy";

    /// <summary>
    /// ジェムのかけら
    /// </summary>
    public const string gemFragment = "nbpt_gem_fragment";

    #region 以下、QA-1090対応に伴う修正
    /// <summary>
    /// トークン値。例えばセーブ・ロードを行うIDに紐づいている。
    /// </summary>
    public const string userToken = "nbpt_user_token";

    /// <summary>
    /// ユーザIDを保存するキー
    /// </summary>
    public const string userID = "nbpt_user_id";

    /// <summary>
    /// デバイスIDを保存するキー
    /// </summary>
    public const string deviceID = "nbpt_device_id";

    /// <summary>
    /// 認証タイムスタンプ（ja）を保存するキー
    /// </summary>
    public const string timestamp_ja = "nbpt_timestamp_ja";

    /// <summary>
    /// 認証タイムスタンプ（de）を保存するキー
    /// </summary>
    public const string timestamp_de = "nbpt_timestamp_de";

    /// <summary>
    /// 認証タイムスタンプ（fr）を保存するキー
    /// </summary>
    public const string timestamp_fr = "nbpt_timestamp_fr";

    /// <summary>
    /// 認証タイムスタンプ（en）を保存するキー
    /// </summary>
    public const string timestamp_en = "nbpt_timestamp_en";

    /// <summary>
    /// お知らせ情報保存時のパラメータ名
    /// </summary>
    public const string infoIDHeaderName = "nbpt_info_id_";

    /// <summary>
    /// アップデート情報を閲覧したか
    /// </summary>
    public const string infoIDHeaderNameReadedUpDate = "nbpt_readed_update_info_id_";

    /// <summary>
    /// 不具合修正情報を閲覧したか
    /// </summary>
    public const string infoIDHeaderNameReadedBug = "nbpt_readed_bug_info_id_";

    /// <summary>
    /// 認証コードを発行するためのアカウント情報を入力したかどうか（パスワード)
    /// </summary>
    public const string TransferPassword = "nbpt_transfer_password";

    /// <summary>
    /// 認証コードを発行するためのアカウント情報を入力したかどうか（認証コード）
    /// </summary>
    public const string transferCode = "nbpt_transfer_code";
    #endregion

    #region 以下、序章の写真と連動した2ルート目のスペシャルオンボードでの位置記憶用
    /// <summary>
    /// シーン移動前に選択していたキャラ番号を記憶する
    /// </summary>
    public const string SelectCharaNumber = "nbpt_select_chara_number";
    #endregion

    /// <summary>
    /// ストーリーゲージを記憶する
    /// </summary>
    public const string StoryGauge = "nbpt_story_gauge";

    /// <summary>
    /// ミニゲームゲージを記憶する
    /// </summary>
    public const string MiniGameGauge = "nbpt_minigame_gauge";

    #region 以下、ジェム回収ミニゲーム再開時に DateTime を算出するため、再開時に使う実際の DateTime を記録しておくもの
    /// <summary>
    /// LastDateTimeYear
    /// </summary>
    public const string LastDateTimeYear = "nbpt_last_date_time_year";

    /// <summary>
    /// LastDateTimeMonth
    /// </summary>
    public const string LastDateTimeMonth = "nbpt_last_date_time_month";

    /// <summary>
    /// LastDateTimeDay
    /// </summary>
    public const string LastDateTimeDay = "nbpt_last_date_time_day";

    /// <summary>
    /// LastDateTimeHour
    /// </summary>
    public const string LastDateTimeHour = "nbpt_last_date_time_hour";

    /// <summary>
    /// LastDateTimeMinute
    /// </summary>
    public const string LastDateTimeMinute = "nbpt_last_date_time_minute";

    /// <summary>
    /// LastDateTimeSecond
    /// </summary>
    public const string LastDateTimeSecond = "nbpt_last_date_time_second";

    /// <summary>
    /// LastDateTimeMillisecond
    /// </summary>
    public const string LastDateTimeMillisecond = "nbpt_last_date_time_millisecond";

    /// <summary>
    /// LastDateTimeYear_MiniGame
    /// </summary>
    public const string LastDateTimeYear_MiniGame = "nbpt_last_date_time_year_minigame";

    /// <summary>
    /// LastDateTimeMonth_MiniGame
    /// </summary>
    public const string LastDateTimeMonth_MiniGame = "nbpt_last_date_time_month_minigame";

    /// <summary>
    /// LastDateTimeDay_MiniGame
    /// </summary>
    public const string LastDateTimeDay_MiniGame = "nbpt_last_date_time_day_minigame";

    /// <summary>
    /// LastDateTimeHour_MiniGame
    /// </summary>
    public const string LastDateTimeHour_MiniGame = "nbpt_last_date_time_hour_minigame";

    /// <summary>
    /// LastDateTimeMinute_MiniGame
    /// </summary>
    public const string LastDateTimeMinute_MiniGame = "nbpt_last_date_time_minute_minigame";

    /// <summary>
    /// LastDateTimeSecond_MiniGame
    /// </summary>
    public const string LastDateTimeSecond_MiniGame = "nbpt_last_date_time_second_minigame";

    /// <summary>
    /// LastDateTimeMillisecond_MiniGame
    /// </summary>
    public const string LastDateTimeMillisecond_MiniGame = "nbpt_last_date_time_millisecond_minigame";

    /// <summary>
    /// LastDateTimeYear_LoginBonus
    /// </summary>
    public const string LastDateTimeYear_LoginBonus = "nbpt_last_date_time_year_loginbonus";

    /// <summary>
    /// LastDateTimeMonth_LoginBonus
    /// </summary>
    public const string LastDateTimeMonth_LoginBonus = "nbpt_last_date_time_month_loginbonus";

    /// <summary>
    /// LastDateTimeDay_LoginBonus
    /// </summary>
    public const string LastDateTimeDay_LoginBonus = "nbpt_last_date_time_day_loginbonus";

    /// <summary>
    /// LastDateTimeHour_LoginBonus
    /// </summary>
    public const string LastDateTimeHour_LoginBonus = "nbpt_last_date_time_hour_loginbonus";

    /// <summary>
    /// LastDateTimeMinute_LoginBonus
    /// </summary>
    public const string LastDateTimeMinute_LoginBonus = "nbpt_last_date_time_minute_loginbonus";

    /// <summary>
    /// LastDateTimeSecond_LoginBonus
    /// </summary>
    public const string LastDateTimeSecond_LoginBonus = "nbpt_last_date_time_second_loginbonus";

    /// <summary>
    /// LastDateTimeMillisecond_LoginBonus
    /// </summary>
    public const string LastDateTimeMillisecond_LoginBonus = "nbpt_last_date_time_millisecond_loginbonus";
    #endregion

    /// <summary>
    /// ログインボーナス動画広告でもらったボーナス
    /// </summary>
    public const string LoginBonusADReward = "nbpt_loginbonus_ad_reward";

    #region 広告報酬の回復に使う変数
    /// <summary>
    /// WatchADSRecoveryDateTimeYear
    /// </summary>
    public const string WatchADSRecoveryDateTimeYear = "nbpt_watch_ads_recovery_date_time_year";

    /// <summary>
    /// WatchADSRecoveryDateTimeMonth
    /// </summary>
    public const string WatchADSRecoveryDateTimeMonth = "nbpt_watch_ads_recovery_date_time_month";

    /// <summary>
    /// WatchADSRecoveryDateTimeDay
    /// </summary>
    public const string WatchADSRecoveryDateTimeDay = "nbpt_watch_ads_recovery_date_time_day";

    /// <summary>
    /// WatchADSRecoveryDateTimeHour
    /// </summary>
    public const string WatchADSRecoveryDateTimeHour = "nbpt_watch_ads_recovery_date_time_hour";

    /// <summary>
    /// WatchADSRecoveryDateTimeMinute
    /// </summary>
    public const string WatchADSRecoveryDateTimeMinute = "nbpt_watch_ads_recovery_date_time_minute";

    /// <summary>
    /// WatchADSRecoveryDateTimeSecond
    /// </summary>
    public const string WatchADSRecoveryDateTimeSecond = "nbpt_watch_ads_recovery_date_time_second";

    /// <summary>
    /// WatchADSRecoveryDateTimeMillisecond
    /// </summary>
    public const string WatchADSRecoveryDateTimeMillisecond = "nbpt_watch_ads_recovery_date_time_millisecond";

    /// <summary>
    /// WatchADSLimitCount
    /// </summary>
    public const string WatchADSLimitCount = "nbpt_watch_ads_limit_count";
    #endregion

    /// <summary>
    /// ストーリー中インタースティシャル広告フラグ
    /// </summary>
    public const string ShowStoryInterstitialStart = "nbpt_story_interstitial_start";

    /// <summary>
    /// ストーリー中インタースティシャル広告表示回数
    /// </summary>
    public const string ShowStoryInterstitialCount = "nbpt_show_story_interstitial_count";
};
#endregion
