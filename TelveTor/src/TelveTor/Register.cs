/*
 * Plain data types for registry and install settings. RegistryKeyInfo locates one registry entry
 * by hive, parent path and key name; the enums name the choices for virtual path kind, database
 * type, how the database is reached, database setup and run environment.
 */
using System;
using Microsoft.Win32;

namespace TelveTor
{
    #region 数据类型

    public struct RegistryKeyInfo
    {
        public RegistryType Type;
        public string ParentPath;
        public string Key;
        /// <summary>
        /// Says whether Key names a subkey under ParentPath or a value inside it.
        /// </summary>
        public KeyOrValue KeyOrValue;
    }

    public enum RegistryType
    {
        HKEY_CLASSES_ROOT = 0,
        HKEY_CURRENT_USER = 1,
        HKEY_LOCAL_MACHINE = 2,
        HKEY_USERS = 3,
        HKEY_CURRENT_CONFIG = 4
    }

    public enum VirtualPathType
    {
        VirtualPath = 0,//虚拟地址
        SiteRoot = 1//站点根目录
    }

    public enum DatabaseType
    {
        Access = 0,//Access数据库
        SqlServer = 1//Sql 数据库
    }

    public enum ConnectType
    {
        Attach = 0,//附加连接
        Accounts = 1//本地集成账户认证：模拟程序用户访问数据库
    }

    //1.1版本数据库
    //create  创建新的数据库
    //connect  连接已有的数据库
    //none  不配置数据库
    public enum InsallerSqlType
    {
        Create = 0,
        Connect = 1,
        None = 2
    }

    public enum KeyOrValue
    {
        SubKey = 0,
        Value = 1
    }

    public enum RunEnvionment
    {
        IIS = 0,
        Cassini = 1
    }

    #endregion
}
