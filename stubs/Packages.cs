// Stand-in for the packages LitMotion, NaughtyAttributes and NavMeshPlus, with only what the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace LitMotion
{
    public enum Ease { OutQuad }

    public static class LMotion
    {
        internal static readonly List<Motion> motions = new();

        public static class Punch
        {
            public static MotionBuilder Create(float startValue, float strength, float duration) => new(startValue, strength, duration);
        }

        internal static void Step()
        {
            foreach (var motion in motions.ToArray()) motion.Step(Time.deltaTime);
            motions.RemoveAll(m => m.done);
        }
    }

    public readonly struct MotionBuilder
    {
        internal readonly float start, strength, duration;

        internal MotionBuilder(float start, float strength, float duration)
        {
            this.start = start;
            this.strength = strength;
            this.duration = duration;
        }

        /// <summary>
        /// The ease argument is ignored, because Motion.Step always follows its own fixed curve,
        /// whereas LitMotion applies the chosen ease to the motion.
        /// </summary>
        public MotionBuilder WithEase(Ease ease) => this;
    }

    public struct MotionHandle
    {
        internal Motion motion;

        public bool IsValid() => motion is { done: false };
        public bool IsActive() => IsValid();

        public void Cancel()
        {
            if (motion != null) motion.done = true;
        }
    }

    /// <summary>A punch: the value swings around its start, the swing dying away with the ease (OutQuad), and ends at the start.</summary>
    internal class Motion
    {
        private const int Swings = 3;

        internal MotionBuilder builder;
        internal Transform target;
        internal float elapsed;
        internal bool done;

        internal void Step(float deltaTime)
        {
            elapsed += deltaTime;
            var t = Mathf.Min(elapsed / builder.duration, 1f);
            var value = builder.start + builder.strength * MathF.Sin(t * Swings * 2f * MathF.PI) * (1f - t) * (1f - t);
            if (target) target.localScale = new Vector3(value, value, value);
            done |= t >= 1f || !target;
        }
    }
}

namespace LitMotion.Extensions
{
    public static class LitMotionTransformExtensions
    {
        public static MotionHandle BindToLocalScaleXYZ(this MotionBuilder builder, Transform transform)
        {
            var motion = new Motion { builder = builder, target = transform };
            LMotion.motions.Add(motion);
            return new MotionHandle { motion = motion };
        }
    }
}

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Property)] public class ShowNativePropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RequiredAttribute : Attribute { }
}

namespace NavMeshPlus.Components
{
    /// <summary>Nothing is baked: the agents here walk straight to their destinations.</summary>
    public class NavMeshSurface : Behaviour
    {
        public NavMeshData navMeshData;

        public void UpdateNavMesh(NavMeshData data) { }
    }
}
