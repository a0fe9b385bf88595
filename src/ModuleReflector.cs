/*
 * Finds every concrete class in this assembly that implements IRequestModule, creates one instance
 * of each and keys it by its RequestType on the first lookup. Later lookups reuse that map, so
 * each request type has one shared module object that GetRequestModule casts to the interface the
 * caller asks for.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NetServer
{
	/// <summary>
	/// 反射负责与请求的类型创建请求对象
	/// </summary>
	internal static class ModuleReflector
	{
		#region 通过反射来获得所有模块类实例
		// 所有模块类实例存储在这个变量当中
		private static Dictionary<WebResquestType, IRequestModule> dicModule = null;

		/// <summary>
		/// 获取特定请求类型的实例，允许自定义类型（用于向下转型）
		/// </summary>
		/// <typeparam name="T">获取的模块实例需要向转换成的类型</typeparam>
		/// <param name="type">请求类型</param>
		/// <returns>向下转换后的特定模块</returns>
		public static T GetRequestModule<T>(WebResquestType type) where T : IRequestModule
		{
            if (dicModule == null)
            {
                dicModule = GetModules();
            }

			// 判断是否能转换成功
			IRequestModule module = dicModule[type];
			// The indexer above throws KeyNotFoundException if no class reports this type.
			// GetInterfaces includes inherited interfaces, so a module matches any interface in
			// its chain; otherwise default(T), null for interfaces, is returned.
			if (module.GetType().GetInterfaces().Contains(typeof(T)))
			{
				return (T)module;
			}
			return default(T);
		}

		/// <summary>
		/// 获得模块结合
		/// </summary>
		/// <returns></returns>
		private static Dictionary<WebResquestType, IRequestModule> GetModules()
		{
			Dictionary<WebResquestType, IRequestModule> dicModules = new Dictionary<WebResquestType, IRequestModule>();
			
			// Every matching class needs a public parameterless constructor, since that is the one
			// invoked.
			Func<Type, IRequestModule> getInstance = new Func<Type, IRequestModule>(p =>
				p.GetConstructor(Type.EmptyTypes).Invoke(null) as IRequestModule
			);

			foreach (var module in GetAllTypeWithInterface<IRequestModule>().Select(getInstance))
			{
				// Two classes reporting the same RequestType make Add throw ArgumentException.
				dicModules.Add(module.RequestType, module);
			}
			return dicModules;
		}

		/// <summary>
		/// 传入一个接口类型，寻找继承自该接口的类
		/// </summary>
		/// <typeparam name="TInterface">要寻找的接口类型</typeparam>
		/// <returns>若找到，返回对应的类的类型。若没有找到，返回空值</returns>
		private static IEnumerable<Type> GetAllTypeWithInterface<TInterface>()
		{
			Type iType = typeof(TInterface);
			var asm = iType.Assembly;
			foreach (var devClass in asm.GetTypes().Where(p => p.IsClass && !p.IsAbstract && p.GetInterfaces().Contains(iType)))
			{
				yield return devClass;
			}
		}

		#endregion
	}
}
