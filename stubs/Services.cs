// Plain stand-ins for the phone services the game calls: the Google Play Games plug-in (sign-in,
// leaderboard, achievements), the Everyplay gameplay recorder and the SPShareUtility native share
// sheet. None of these services exists here: each keeps the state the game's calls give it and
// prints what a person would see (a board, a replay, a share sheet).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    /// <summary>An achievement as the service keeps it.</summary>
    public class Achievement
    {
        public string Id { get; set; }
        public bool IsUnlocked { get; set; }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesLocalUser
    {
        public bool authenticated { get; private set; }

        /// <summary>Sign-in always succeeds here.</summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Console.WriteLine("[play games] signed in");
            callback(true);
        }
    }

    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        readonly List<Achievement> achievements = new List<Achievement>();

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();

        /// <summary>The board keeps each player's best; before sign-in the report fails.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!localUser.authenticated)
            {
                callback(false);
                return;
            }
            long best;
            if (!bestScores.TryGetValue(board, out best) || score > best) bestScores[board] = score;
            callback(true);
        }

        /// <summary>100 unlocks the achievement; before sign-in the report fails.</summary>
        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            if (!localUser.authenticated)
            {
                callback(false);
                return;
            }
            Achievement achievement = achievements.FirstOrDefault(a => a.Id == achievementId);
            if (achievement == null) achievements.Add(achievement = new Achievement { Id = achievementId });
            if (progress >= 100.0 && !achievement.IsUnlocked)
            {
                achievement.IsUnlocked = true;
                Console.WriteLine("[play games] achievement unlocked: " + achievementId);
            }
            callback(true);
        }

        public void ShowLeaderboardUI(string board)
        {
            long best;
            Console.WriteLine("[play games] leaderboard " + board + ": " + (bestScores.TryGetValue(board, out best) ? "your best " + best : "no score yet"));
        }

        public void ShowAchievementsUI()
        {
            Console.WriteLine("[play games] achievements: " + (achievements.Count == 0 ? "none reported"
                : string.Join(", ", achievements.Select(a => a.Id + (a.IsUnlocked ? " unlocked" : " locked")))));
        }
    }
}

public static class Everyplay
{
    sealed class Recording
    {
        public float length;
        public readonly Dictionary<string, object> metadata = new Dictionary<string, object>();
    }

    public delegate void ReadyForRecordingDelegate(bool enabled);

    static readonly List<Recording> recordings = new List<Recording>();
    static Recording current;
    static float startTime;
    static float pausedAt;
    static float pausedFor;
    static bool paused;

    /// <summary>Raised for each subscriber as it subscribes, and only then: the recorder is ready here.</summary>
    public static event ReadyForRecordingDelegate ReadyForRecording
    {
        add { value(true); }
        // Unsubscribing does nothing in this stub, since no subscriber is kept: each one is called
        // once, as it subscribes.
        remove { }
    }

    /// <summary>
    /// Always true in this stub, whatever the device; the Everyplay plug-in answers by the device
    /// and platform the game runs on.
    /// </summary>
    public static bool IsRecordingSupported() { return true; }
    public static bool IsRecording() { return current != null; }
    public static bool IsPaused() { return paused; }

    public static void StartRecording()
    {
        current = new Recording();
        startTime = Time.time;
        pausedFor = 0f;
        paused = false;
        Console.WriteLine("[recorder] recording");
    }

    public static void StopRecording()
    {
        if (current == null) return;
        ResumeRecording();
        current.length = Time.time - startTime - pausedFor;
        recordings.Add(current);
        current = null;
        Console.WriteLine("[recorder] stopped, " + recordings.Last().length.ToString("0.0") + " s recorded");
    }

    public static void PauseRecording()
    {
        if (current == null || paused) return;
        paused = true;
        pausedAt = Time.time;
    }

    public static void ResumeRecording()
    {
        if (current == null || !paused) return;
        paused = false;
        pausedFor += Time.time - pausedAt;
    }

    /// <summary>Goes with the running recording, or the last one when none runs.</summary>
    public static void SetMetadata(Dictionary<string, object> metadata)
    {
        Recording recording = current ?? recordings.LastOrDefault();
        if (recording == null) return;
        foreach (var pair in metadata) recording.metadata[pair.Key] = pair.Value;
    }

    public static void Show()
    {
        Console.WriteLine("[recorder] " + recordings.Count + " recording(s)" + string.Concat(recordings.Select(r => "\n  " + Describe(r))));
    }

    public static void PlayLastRecording()
    {
        Console.WriteLine(recordings.Count == 0 ? "[recorder] nothing recorded yet" : "[recorder] replay: " + Describe(recordings.Last()));
    }

    static string Describe(Recording recording)
    {
        return recording.length.ToString("0.0") + " s" + string.Concat(recording.metadata.Select(p => ", " + p.Key + " " + p.Value));
    }
}

public static class SPShareUtility
{
    public static void ShareMedia(string defaultCaption, string defaultMessage, Texture2D image)
    {
        Console.WriteLine("[share] " + defaultCaption + " | " + defaultMessage + " | image " + image.width + "x" + image.height);
    }
}
