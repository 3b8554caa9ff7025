/*
 * Maps each geometry type to the player class that animates it, using reflection, and creates
 * players on demand. The static constructor scans this assembly, RegisterPlayers can add players
 * from other assemblies, and CreatePlayer looks up the geometry's exact runtime type and
 * instantiates the mapped player with the geometry as its constructor argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 三维图形展现器工厂
/// </summary>
public static class Geometry3DPlayerFactory
{
    /// <summary>
    /// 所有的三维展现器
    /// </summary>
    private static readonly Dictionary<Type, Type> Players;

    /// <summary>
    /// 构建三维图形展现器
    /// </summary>
    static Geometry3DPlayerFactory()
    {
        Players = new Dictionary<Type, Type>();
        RegisterDefaultPlayers();
    }

    /// <summary>
    /// 注册默认的三维图形展现器
    /// </summary>
    public static void RegisterDefaultPlayers()
    {
        RegisterPlayers(Assembly.GetAssembly(typeof(Geometry3DPlayerFactory)));
    }

    /// <summary>
    /// 在某个程序集中查找并注册全部三维图形展现器
    /// </summary>
    /// <param name="assembly">程序集</param>
    public static void RegisterPlayers(Assembly assembly)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        var playerType = typeof(IGeometry3DPlayer);

        // 查找当前程序集中所有继承自 IGeometry3DPlayer，并且不为抽象类型的类型
        var types = assembly.GetTypes().Where(type => playerType.IsAssignableFrom(type) && !type.IsAbstract);
        // 判断这些三维图形展示器是否继承自 Geometry3DPlayer<T>
        // 如果是，则将 Geometry3DPlayer<T> 的类型参数作为键，三维图形展示器作为值
        // 添加到 Players 字段中
        foreach (var type in types)
        {
            // Only the direct base class is checked, so a player deriving from Geometry3DPlayer<T>
            // through an intermediate class is skipped, as is a concrete IGeometry3DPlayer not
            // built on it.
            var baseType = type.BaseType;
            if (baseType == null)
            {
                continue;
            }

            if (!baseType.IsGenericType)
            {
                continue;
            }

            if (baseType.GetGenericTypeDefinition() != typeof(Geometry3DPlayer<>))
            {
                continue;
            }

            var geometryType = baseType.GetGenericArguments().FirstOrDefault();
            // The first player found for a geometry type wins; later ones are ignored, and so are
            // repeated scans, which makes calling RegisterDefaultPlayers again harmless.
            if (geometryType is not null && !Players.ContainsKey(geometryType))
            {
                Players.Add(geometryType, type);
            }
        }
    }

    /// <summary>
    /// 构建一个三维图形展示器
    /// </summary>
    /// <param name="geometry">三维图形</param>
    /// <returns>构建的三维图形展示器</returns>
    public static IGeometry3DPlayer CreatePlayer(GeometryVisual3D geometry)
    {
        if (geometry is null)
        {
            throw new ArgumentNullException(nameof(geometry));
        }

        // The match is on the exact type, so an instance of a subclass of a registered geometry
        // finds no entry and gets null.
        Type type = geometry.GetType();

        if (Players.ContainsKey(type))
        {
            // The mapped player needs a public constructor taking the geometry as its only
            // argument, otherwise Activator throws.
            return Activator.CreateInstance(Players[type], geometry) as IGeometry3DPlayer;
        }

        return null;
    }
}
